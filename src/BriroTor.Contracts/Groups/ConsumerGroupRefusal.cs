namespace BriroTor.Contracts.Groups;

/// <summary>
/// Why a consumer-group request came back without its answer, and the words to show.
/// </summary>
public sealed record ConsumerGroupRefusal
{
    public required ConsumerGroupRefusalReason Reason { get; init; }

    /// <summary>The cluster's own words for what went wrong.</summary>
    public required string Detail { get; init; }
}
