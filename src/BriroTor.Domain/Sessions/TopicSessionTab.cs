using System;

namespace BriroTor.Domain.Sessions;

/// <summary>
/// The session of a topic.
/// </summary>
public sealed record TopicSessionTab : SessionTab
{
    /// <summary>
    /// Key is the topic name alone, so the same topic with another section gives the same key and
    /// still only one tab.
    /// </summary>
    private readonly string topic;
    private readonly TopicSessionSection section;

    /// <summary>
    /// Gets the topic whose tab it is.
    /// </summary>
    /// <value>The topic itself.</value>
    public required string Topic { get => topic; init => topic = Named(value, nameof(Topic)); }

    /// <summary>
    /// Gets the view of its tab: the reading of the records, the configuration of the topic, or its
    /// consumer groups.
    /// </summary>
    /// <value>The view shown.</value>
    public required TopicSessionSection Section
    {
        get => section;
        // Enum.IsDefined rejects a number cast to the enum that names no member, so Section is
        // always one of the named views.
        init => section = Enum.IsDefined(value) ? value : throw new ArgumentOutOfRangeException(nameof(Section),
            value, "The view is none of the tab of a topic.");
    }

    /// <summary>
    /// Gets the key of a tab of topic.
    /// </summary>
    /// <value>The name of the topic itself.</value>
    public override string Key => Topic;
}
