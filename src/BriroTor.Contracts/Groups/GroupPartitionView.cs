using System.Diagnostics.CodeAnalysis;

namespace BriroTor.Contracts.Groups;

/// <summary>
/// One (topic, partition) cell of a member's ConsumerProtocol assignment —
/// the shape both the wire <c>DescribeGroups</c> member reduction and the
/// per-topic <see cref="ConsumerGroupDetailView"/> reduction the lag radar
/// needs build on.
/// </summary>
public sealed record GroupPartitionView
{
    /// <summary>The topic name.</summary>
    public required string Topic { get; init; }

    /// <summary>The partition number within that topic.</summary>
    public required int Partition { get; init; }
}
