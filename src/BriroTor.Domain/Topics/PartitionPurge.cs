namespace BriroTor.Domain.Topics;

/// <summary>What deleting one partition's records came to.</summary>
public sealed record PartitionPurge
{
    public required int Partition { get; init; }

    public required PartitionPurgeState State { get; init; }

    /// <summary>The offset the partition's records begin at now; 0 when refused.</summary>
    public long Start { get; init; }

    /// <summary>How many records were deleted; 0 when refused.</summary>
    public long Deleted { get; init; }

    /// <summary>Why the partition was refused, in the cluster's words; empty otherwise.</summary>
    public string Detail { get; init; } = string.Empty;

    /// <param name="start">The partition's new low watermark.</param>
    /// <param name="deleted">How many records went.</param>
    public static PartitionPurge Purged(int partition, long start, long deleted) =>
        new() { Partition = partition, State = PartitionPurgeState.Purged, Start = start, Deleted = deleted };

    public static PartitionPurge Refused(int partition, string reason) =>
        new() { Partition = partition, State = PartitionPurgeState.Refused, Detail = reason };
}
