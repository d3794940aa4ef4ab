using System.Diagnostics.CodeAnalysis;
using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Topics;

/// <summary>
/// A validated request to bring a topic to more partitions: Kafka only ever adds partitions, never
/// removes them, and a topic has at most <see cref="TopicSpec.MaximumPartitions"/>.
/// </summary>
public sealed record PartitionIncrease
{
    private PartitionIncrease(TopicName topic, int total)
    {
        Topic = topic;
        Total = total;
    }

    public TopicName Topic { get; }

    /// <summary>The number of partitions the topic is to have in all.</summary>
    public int Total { get; }

    /// <param name="current">How many partitions the topic has now.</param>
    /// <param name="total">How many it is to have in all, not how many to add.</param>
    public static bool TryCreate(
        TopicName topic,
        int current,
        int total,
        [NotNullWhen(true)] out PartitionIncrease? increase,
        [NotNullWhen(false)] out Error? error)
    {
        ArgumentNullException.ThrowIfNull(topic);

        increase = null;
        error = total <= current ? TopicErrors.PartitionsNotIncreased(current)
            : total > TopicSpec.MaximumPartitions ? TopicErrors.PartitionsOutOfRange()
            : null;
        if (error is not null)
        {
            return false;
        }

        increase = new PartitionIncrease(topic, total);
        return true;
    }
}
