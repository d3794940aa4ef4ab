namespace BriroTor.Domain.Topics;

/// <summary>
/// One partition of a topic as the cluster describes it: who leads it, who holds it, which offsets it
/// still has and, when they were measured, the sizes of its replicas.
/// </summary>
public sealed record PartitionState
{
    /// <summary>The partition's number within the topic.</summary>
    public required int Number { get; init; }

    /// <summary>The broker leading the partition, or <c>null</c> when none leads it.</summary>
    public required int? Leader { get; init; }

    /// <summary>The brokers holding a replica, the preferred leader first.</summary>
    public required IReadOnlyList<int> Replicas { get; init; }

    /// <summary>The replicas caught up with the leader.</summary>
    public required IReadOnlyList<int> InSync { get; init; }

    /// <summary>The earliest offset still held.</summary>
    public required long StartOffset { get; init; }

    /// <summary>The offset the next record will get.</summary>
    public required long EndOffset { get; init; }

    /// <summary>The replicas' measured sizes, or <c>null</c> when they were not measured.</summary>
    public IReadOnlyList<ReplicaSize>? Sizes { get; init; }

    /// <summary>
    /// The records between the start and the end offset. Approximate, because a compacted or
    /// transactional partition holds fewer than its offsets span.
    /// </summary>
    public long ApproximateMessages => Math.Max(0, EndOffset - StartOffset);

    /// <summary>
    /// The bytes the partition holds: its largest current replica, or <c>null</c> when no current
    /// replica was measured. A replica being moved into place (<see cref="ReplicaSize.IsFuture"/>)
    /// does not count.
    /// </summary>
    public long? Size => Sizes?.Where(static replica => !replica.IsFuture).Select(static replica => (long?)replica.Bytes).Max();

    /// <summary>Whether no broker leads the partition.</summary>
    public bool IsLeaderless => Leader is null;

    /// <summary>Whether fewer replicas are in sync than the partition has.</summary>
    public bool IsUnderReplicated => InSync.Count < Replicas.Count;

    /// <summary>Whether the partition is led by its preferred replica, the first of <see cref="Replicas"/>.</summary>
    public bool IsLeaderPreferred => Leader is { } leader && Replicas.Count > 0 && Replicas[0] == leader;
}
