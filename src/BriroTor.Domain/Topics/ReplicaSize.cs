namespace BriroTor.Domain.Topics;

/// <summary>
/// One broker's data directory for a partition replica, the building block every capacity
/// estimate sums over.
/// </summary>
/// <param name="Broker">The broker id.</param>
/// <param name="Dir">The broker's log directory, verbatim.</param>
/// <param name="Bytes">The on-disk bytes for this partition on that broker.</param>
/// <param name="OffsetLag">
/// How far this replica's log end lags behind the partition leader's, measured in
/// <b>messages, not bytes</b>.
/// </param>
/// <param name="IsFuture">
/// <c>true</c> when this <c>Dir</c> backs an internal <c>*-future</c> log, i.e. a destination
/// not yet promoted.
/// </param>
public sealed record ReplicaSize
{
    /// <summary>
    /// Every member is required, so an initializer that omits one does not compile; there is no
    /// default such as zero lag or zero bytes to fall back on.
    /// </summary>
    public required int Broker { get; init; }
    public required string Dir { get; init; }
    public required long Bytes { get; init; }
    public required long OffsetLag { get; init; }
    public required bool IsFuture { get; init; }
}
