using BriroTor.Domain.Topics;

namespace BriroTor.Domain.Messages;

/// <summary>
/// The place of a message: its topic, its partition, its offset.
/// </summary>
public sealed record MessageAddress
{
    /// <summary>
    /// Gets the topic the message is in.
    /// </summary>
    public required TopicName Topic { get; init; }

    /// <summary>
    /// Gets the partition the message is in - <see cref="Offset"/> counts within it alone.
    /// </summary>
    public required int Partition { get; init; }

    /// <summary>
    /// Gets the offset of the message within its partition.
    /// </summary>
    public required long Offset { get; init; }
}
