using BriroTor.Contracts.Groups;
using BriroTor.Domain.Groups;

namespace BriroTor.Application.Groups;

/// <summary>
/// The one place consumer-group reasons and groups are turned into what a caller receives.
/// </summary>
internal static class GroupTranslation
{
    /// <summary>
    /// The reason a request was refused, and the words to show.
    /// </summary>
    public static ConsumerGroupRefusal Refusal(Jalronor.Sdk.Domain.Error error) => new()
    {
        Reason = error.Code switch
        {
            "garvotec.groups.gone" => ConsumerGroupRefusalReason.GroupGone,
            "garvotec.groups.not-empty" => ConsumerGroupRefusalReason.HasMembers,
            "garvotec.clusters.denied" => ConsumerGroupRefusalReason.Denied,
            "garvotec.clusters.timed_out" => ConsumerGroupRefusalReason.TimedOut,
            _ => ConsumerGroupRefusalReason.Failed
        },
        Detail = error.Message
    };

    /// <summary>One group's state, by the service's own name for it.</summary>
    public static ConsumerGroupStateView Viewed(ConsumerGroupState state) => state switch
    {
        ConsumerGroupState.Stable => ConsumerGroupStateView.Stable,
        ConsumerGroupState.Empty => ConsumerGroupStateView.Empty,
        ConsumerGroupState.Rebalancing => ConsumerGroupStateView.Rebalancing,
        ConsumerGroupState.Dead => ConsumerGroupStateView.Dead,
        ConsumerGroupState.Unknown => ConsumerGroupStateView.Unknown,
        _ => ConsumerGroupStateView.Unknown
    };

    /// <summary>One group, in full.</summary>
    public static ConsumerGroupDetailView Viewed(string id, ConsumerGroupDetail group) => new()
    {
        Id = id,
        State = Viewed(group.State),
        Coordinator = group.Coordinator,
        Members = [.. group.Members.Select(member => new GroupMemberView
        {
            MemberId = member.MemberId,
            ClientId = member.ClientId,
            Host = member.Host,
            Partitions = [.. member.Assignments.Select(assigned => new GroupPartitionView
            {
                Topic = assigned.Topic,
                Partition = assigned.Partition
            })]
        })],
        Partitions = [.. group.Partitions.Select(partition => new PartitionLagView
        {
            Topic = partition.Topic,
            Partition = partition.Partition,
            Committed = partition.Committed,
            EndOffset = partition.EndOffset,
            Lag = partition.Lag,
            ClientId = partition.Member?.ClientId,
            Host = partition.Member?.Host
        })],
        TotalLag = group.TotalLag
    };
}
