namespace BriroTor.Contracts.Topics;

/// <summary>
/// One partition of a topic, as the cluster lays it out.
/// </summary>
public sealed record PartitionView
{
    /// <summary>
    /// The partition number. Dense and zero-based.
    /// </summary>
    public required int Number { get; init; }

    /// <summary>
    /// The broker leading the partition, or <see langword="null"/> when
    /// the cluster has no live leader: the partition is then offline.
    /// </summary>
    public required int? Leader { get; init; }

    /// <summary>
    /// Every broker holding a replica, the leader included, in the order
    /// the cluster reports them.
    /// </summary>
    public required IReadOnlyList<int> Replicas { get; init; }

    /// <summary>
    /// The replicas believed fully caught up.
    /// </summary>
    public required IReadOnlyList<int> InSync { get; init; }

    /// <summary>
    /// The earliest offset available to read from this partition.
    /// Records below it are deleted or expired.
    /// </summary>
    public required long StartOffset { get; init; }

    /// <summary>
    /// The offset the next record on this partition will be assigned.
    /// </summary>
    public required long EndOffset { get; init; }

    /// <summary>
    /// Messages still held: everything between the start offset and the
    /// end offset.
    /// </summary>
    public required long Messages { get; init; }

    /// <summary>
    /// <see langword="true"/> when some of the partition's replicas have
    /// fallen behind.
    /// </summary>
    public required bool IsUnderReplicated { get; init; }

    /// <summary>
    /// <see langword="true"/> when no live broker leads the partition.
    /// </summary>
    public required bool IsLeaderless { get; init; }

    /// <summary>
    /// <see langword="true"/> when the partition is led by its preferred
    /// replica.
    /// </summary>
    public required bool IsLeaderPreferred { get; init; }

    /// <summary>
    /// The bytes this partition holds on disk, or <see langword="null"/>
    /// when no size is known. Zero is a real measurement and means the
    /// partition holds no bytes at all, distinct from not knowing.
    /// </summary>
    /// <seealso cref="ReplicaSizes"/>
    public long? Size { get; init; }

    /// <summary>
    /// The size as the screen shows it.
    /// </summary>
    public string SizeShown { get; init; }

    /// <summary>
    /// The sizes the partition's replicas reported, one row per replica.
    /// </summary>
    public IReadOnlyList<ReplicaSizeView> ReplicaSizes { get; init; } =
        Array.Empty<ReplicaSizeView>();

    /// <summary>
    /// The reassignment the cluster is in the middle of for this
    /// partition; or <see langword="null"/> when there is none.
    /// </summary>
    public ReassignmentView? Reassignment { get; init; }
}
