/*
 * Immutable summary of one topic: name, partition count and internal flag.
 */
namespace BriroTor.Contracts.Topics;

public sealed record TopicView
{
    public required string Name { get; init; }
    public required int Partitions { get; init; }
    public required bool IsInternal { get; init; }
}
