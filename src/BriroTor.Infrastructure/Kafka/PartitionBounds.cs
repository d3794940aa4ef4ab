/*
 * Immutable record pairing a partition number with required start and end values.
 */
namespace BriroTor.Infrastructure.Kafka;

internal sealed record PartitionBounds
{
    public required int Partition { get; init; }
    public required long Start { get; init; }
    public required long End { get; init; }
}
