namespace BriroTor.Domain.Topics;

/// <summary>
/// The settings a topic is born with besides its name, its partitions and its replicas: how long it
/// keeps records and of what weight, in what way it cleans up what nobody reads any more and how many
/// copies of a write must have landed before the write counts.
///
/// <c>null</c> is to leave what the broker assumes, and nothing else.
///
/// Pure values: this does not depend on Kafka and the whole rule is tested without a broker behind it.
/// </summary>
public sealed record TopicOptions
{
    /// <summary>
    /// How long the broker keeps a record after it has landed, in milliseconds: <c>-1</c> is to keep
    /// it for ever.
    /// </summary>
    public long? RetentionMs { get; init; }

    /// <summary>
    /// How many bytes the broker keeps before deleting the oldest of them: <c>-1</c> is to keep as
    /// many as fit in the disk.
    /// </summary>
    public long? RetentionBytes { get; init; }

    /// <summary>
    /// What the broker does when a partition has what it keeps: deleting the oldest records to make
    /// room, keeping only the last record of each key, or both.
    /// </summary>
    public CleanupPolicy? Cleanup { get; init; }

    /// <summary>
    /// How many of the partition's replicas have to confirm that they have the record before it is
    /// accepted as given.
    /// </summary>
    public int? MinInSyncReplicas { get; init; }

    /// <summary>
    /// Settings this form has no field for, written one per line as <c>name=value</c>: the rest pass
    /// to the broker untouched, as what they are is for the broker to say. A line with no name, a name
    /// written twice or a name that is already in the rest of the form is refused.
    /// </summary>
    public string? OtherConfigs { get; init; }

    /// <summary>
    /// Nothing but what the broker assumes: a topic without one of these settings keeps the broker's
    /// configuration behind it.
    /// </summary>
    public static TopicOptions None { get; } = new();
}
