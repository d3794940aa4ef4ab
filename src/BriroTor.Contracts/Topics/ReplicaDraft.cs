using System.Collections.Generic;

namespace BriroTor.Contracts.Topics;

/// <summary>
/// The operator's proposed replica list for one partition, beside the partition's current
/// replicas and its size.
/// </summary>
public sealed record ReplicaDraft
{
    /// <summary>The partition the replica list is for.</summary>
    public required int Partition { get; init; }

    /// <summary>The partition's current replicas, in order.</summary>
    public required IReadOnlyList<int> Current { get; init; }

    /// <summary>The replica list the operator wants instead.</summary>
    public required IReadOnlyList<int> Replicas { get; init; }

    /// <summary>The partition's size in bytes, where known; absent where not.</summary>
    public long? Size { get; init; }
}
