/*
 * Answer for one topic partition, with an optional Refusal text.
 */
namespace BriroTor.Application.Clusters;

public sealed record ReplicaChangeAnswered
{
    public required string Topic { get; init; }

    public required int Partition { get; init; }

    public string? Refusal { get; init; }
}
