namespace BriroTor.Domain.Topics;

/// <summary>
/// What is shown about each topic of a cluster: its <see cref="Name"/> and the number of
/// <see cref="Partitions"/> it is split into.
///
/// Deliberately small, so the listing does not have to wait for the heavy load of a broker with many
/// topics. The broker's internal topics go with it and get their own mark, because they are not ours.
/// </summary>
public sealed record TopicSummary
{
    /// <summary>The topic's name.</summary>
    public required string Name { get; init; }

    /// <summary>How many partitions the topic is split into.</summary>
    public required int Partitions { get; init; }

    /// <summary>
    /// <c>true</c> if it is a topic of the broker: Kafka keeps its own (the consumers' offsets among
    /// them) and by Kafka's convention they start with the mark <c>_</c>.
    /// </summary>
    public bool IsInternal => TopicName.IsInternalName(Name);
}
