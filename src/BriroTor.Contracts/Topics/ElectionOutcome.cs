namespace BriroTor.Contracts.Topics;

/// <summary>
/// What came of electing a leader for one partition.
/// </summary>
public sealed record ElectionOutcome
{
    /// <summary>
    /// The number of the partition the election was run for.
    /// </summary>
    public required int Partition { get; init; }

    /// <summary>
    /// What the election for the partition came to; see
    /// <see cref="ElectionOutcomeState"/>.
    /// </summary>
    public required ElectionOutcomeState State { get; init; }

    /// <summary>
    /// Why the election was refused, in the cluster's own words. Set when
    /// <see cref="State"/> is
    /// <see cref="ElectionOutcomeState.Refused"/>; empty otherwise.
    /// </summary>
    public string Detail { get; init; } = string.Empty;
}
