/*
 * Pairs one topic partition with a list of replica numbers.
 */
namespace BriroTor.Application.Clusters;

public sealed record ReplicaChange
{
    public required string Topic { get; init; }

    public required int Partition { get; init; }

    public required IReadOnlyList<int> Replicas { get; init; }
}
