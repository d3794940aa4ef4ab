/*
 * Result of listing topics. When built through its factories, it carries either a topic list or a
 * refusal, never both.
 */
using System;
using System.Collections.Generic;
using BriroTor.Contracts.Clusters;

namespace BriroTor.Contracts.Topics;

public sealed record TopicsAnswer
{
    public IReadOnlyList<TopicView> Topics { get; init; }
    public ClusterRefusal? Refusal { get; init; }

    public static TopicsAnswer Listed(IReadOnlyList<TopicView> topics)
    {
        ArgumentNullException.ThrowIfNull(topics);
        return new TopicsAnswer { Topics = topics };
    }

    /// <summary>
    /// Topics stays null here, so readers should check Refusal before iterating.
    /// </summary>
    public static TopicsAnswer Refused(ClusterRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        return new TopicsAnswer { Refusal = refusal };
    }
}
