using System.Diagnostics.CodeAnalysis;

namespace BriroTor.Contracts.Groups;

/// <summary>
/// One member of a single group, already reduced from the wire
/// <c>DescribeGroups</c> member record. See <see cref="ConsumerGroupDetailView"/>
/// for the per-topic reduction the radar's detail pane needs; this is the wire
/// shape the contract had before it started carrying the committed/
/// end-offset/lag lines, kept exactly as it was so the describe call and the
/// member view stay separately reasoned about.
/// </summary>
public sealed record GroupMemberView
{
    /// <summary>The member's broker-assigned id (unique within the group); blank is not exposed — the service lifts the wire's absolute-nullable id.</summary>
    public required string MemberId { get; init; }

    /// <summary>The client id the member connected with; may be empty; never null.</summary>
    public required string ClientId { get; init; }

    /// <summary>The member's host; may be empty; never null.</summary>
    public required string Host { get; init; }

    /// <summary>
    /// The partitions this member was assigned, from the member's own
    /// ConsumerProtocol assignment bytes — empty (not null) when a member
    /// carries no assignment at all, which an Empty group routinely does.
    /// </summary>
    public required IReadOnlyList<GroupPartitionView> Partitions { get; init; }
}
