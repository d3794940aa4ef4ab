using System.Diagnostics.CodeAnalysis;

namespace BriroTor.Contracts.Groups;

/// <summary>
/// One (topic, partition) row of a group's committed-offset lag,
/// already reduced from the group's committed offsets joined with the
/// cluster's high watermark — the shape the radar's detail pane draws one
/// bar or row for. Which cells appear at all is the service's reduction, and
/// the rule is the product's: a partition is a cell if the group has a
/// committed offset for it, OR a member is actually assigned it; anything
/// else is omitted rather than shown as a zero.
/// </summary>
public sealed record PartitionLagView
{
    /// <summary>The topic name.</summary>
    public required string Topic { get; init; }

    /// <summary>The partition number within that topic.</summary>
    public required int Partition { get; init; }

    /// <summary>
    /// The group's committed offset for the partition, or null when the group
    /// holds no committed offset for it (the group's first fetch never
    /// happened, or the offset was cleared). Null means there is nothing
    /// committed to measure lag against — <see cref="Lag"/> is null on the
    /// same row rather than reported as if the group were caught up.
    /// </summary>
    public required long? Committed { get; init; }

    /// <summary>
    /// The partition's end offset — the cluster's high watermark, read via
    /// <c>ListOffsets</c> (Lag = Log-End-Offset − Committed Offset).
    /// </summary>
    public required long EndOffset { get; init; }

    /// <summary>
    /// Records behind — <c>EndOffset − Committed</c> — computed on the
    /// service (never the client) and floored at zero: a committed offset
    /// past the high watermark is "caught up," not "negative lag."
    /// Null when <see cref="Committed"/> is null — there is no line to subtract.
    /// </summary>
    public required long? Lag { get; init; }

    /// <summary>
    /// A client that assigned itself this partition by ConsumerProtocol
    /// assignment, or blank when none of the group's members currently holds
    /// it (the group's committed offset survived with no owner, or DescribeGroups
    /// could not be reached while the radar still built its call set).
    /// Never null — same rule as the rest of the contract: an absent attribution
    /// is an empty string, never null.
    /// </summary>
    public required string ClientId { get; init; }

    /// <summary>
    /// The <see cref="ClientId"/>'s host, blank under the same rule as
    /// <see cref="ClientId"/> — a member's host is what distinguishes two of
    /// the same client on the two machines where the operator runs one
    /// consumer process each (the radar's detail pane shows both, and the
    /// host is the second line that distinguishes them).
    /// </summary>
    public required string Host { get; init; }
}
