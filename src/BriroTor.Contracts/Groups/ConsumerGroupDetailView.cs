namespace BriroTor.Contracts.Groups;

/// <summary>
/// One consumer group in full: its state, its coordinator, its members and the lag of each
/// partition it commits to.
/// </summary>
public sealed record ConsumerGroupDetailView
{
    /// <summary>The group id.</summary>
    public required string Id { get; init; }

    public required ConsumerGroupStateView State { get; init; }

    /// <summary>The node id of the group's coordinator, or null when it is not known.</summary>
    public int? Coordinator { get; init; }

    public required IReadOnlyList<GroupMemberView> Members { get; init; }

    public required IReadOnlyList<PartitionLagView> Partitions { get; init; }

    /// <summary>The records behind across every partition that has a lag.</summary>
    public required long TotalLag { get; init; }
}
