namespace BriroTor.Contracts.Topics;

/// <summary>
/// Why a size report could not be taken.
/// </summary>
public sealed record SizeUnavailable
{
    /// <summary>What the broker said, in stable vocabulary.</summary>
    public required SizeUnavailableReason Reason { get; init; }

    /// <summary>What the broker said, verbatim.</summary>
    public required string Detail { get; init; }
}
