namespace BriroTor.Contracts.Topics;

/// <summary>
/// A partition of a topic, and the reassignment the cluster is in the
/// middle of for it.
/// </summary>
public sealed record PartitionReassignmentView
{
    /// <summary>
    /// The partition's number, in the topic's own numbering.
    /// </summary>
    public required int Partition { get; init; }

    /// <summary>
    /// The reassignment in progress for the partition.
    /// </summary>
    public required ReassignmentView Reassignment { get; init; }
}
