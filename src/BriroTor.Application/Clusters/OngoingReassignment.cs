using System.Collections.Generic;

namespace BriroTor.Application.Clusters;

/// <summary>
/// One move still in flight.<para/> What leaves the application layer for
/// the operator. The three lists stay distinct rather than being
/// pre-subtracted into one answer.
/// </summary>
public sealed record OngoingReassignment
{
    /// <summary>The topic.</summary>
    public required string Topic { get; init; }

    /// <summary>The partition.</summary>
    public required int Partition { get; init; }

    /// <summary>
    /// The live replica set.
    /// </summary>
    public required IReadOnlyList<int> Replicas { get; init; }

    /// <summary>
    /// Brokers being added.
    /// </summary>
    public required IReadOnlyList<int> Adding { get; init; }

    /// <summary>
    /// Brokers being removed.
    /// A distinct field rather than subtracted from <c>Replicas</c>, which
    /// holds them until the move completes.
    /// </summary>
    public required IReadOnlyList<int> Removing { get; init; }
}
