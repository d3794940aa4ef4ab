namespace BriroTor.Contracts.Topics;

/// <summary>
/// One replica of a partition on one broker: its bytes on disk, the offset lag reported
/// for it, and whether it is a future replica.
/// </summary>
public sealed record ReplicaSizeView
{
    /// <summary>The broker id the replica lives on.</summary>
    public required int Broker { get; init; }

    /// <summary>The replica's size in bytes.</summary>
    public required long Size { get; init; }

    /// <summary>The size already formatted for display.</summary>
    public required string SizeShown { get; init; }

    /// <summary>The offset lag reported for the replica.</summary>
    public required long OffsetLag { get; init; }

    /// <summary>True when this is a future replica.</summary>
    public required bool IsFuture { get; init; }
}
