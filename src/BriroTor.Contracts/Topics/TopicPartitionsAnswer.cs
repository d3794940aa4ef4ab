/*
 * Result of describing a topic's partitions: either a list of partition views with totals derived
 * from it, or a refusal alone. Each factory fills only its own fields, so callers tell the
 * outcomes apart by whether Refusal is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriroTor.Contracts.Topics;

public sealed record TopicPartitionsAnswer
{
    public IReadOnlyList<PartitionView> Partitions { get; init; }
    public long Messages { get; init; }
    public int UnderReplicated { get; init; }
    public int Leaderless { get; init; }
    public long? TotalSize { get; init; }
    public string TotalSizeShown { get; init; }
    public SizeUnavailable SizeUnavailable { get; init; }
    public int Reassigning { get; init; }
    public ReassignmentUnavailableReason? ReassignmentUnavailable { get; init; }
    public TopicDescriptionRefusal? Refusal { get; init; }

    /// <summary>
    /// Totals are computed once from the list. For example, three partitions holding 10, 0 and 5
    /// messages, one of them leaderless, give Messages 15 and Leaderless 1. Size fields keep their
    /// defaults here.
    /// </summary>
    public static TopicPartitionsAnswer Described(IReadOnlyList<PartitionView> partitions)
    {
        ArgumentNullException.ThrowIfNull(partitions);
        return new TopicPartitionsAnswer
        {
            Partitions = partitions,
            Messages = partitions.Sum(static partition => partition.Messages),
            UnderReplicated = partitions.Count(static partition => partition.IsUnderReplicated),
            Leaderless = partitions.Count(static partition => partition.IsLeaderless),
            Reassigning = partitions.Count(static partition => partition.Reassignment is not null),
        };
    }

    /// <summary>
    /// Partitions stays null, so readers must check Refusal first.
    /// </summary>
    public static TopicPartitionsAnswer Refused(TopicDescriptionRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        return new TopicPartitionsAnswer { Refusal = refusal };
    }
}
