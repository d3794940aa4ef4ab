namespace BriroTor.Contracts.Messages;

/// <summary>
/// One reason a write to a topic was refused: which field, why, and a detail text.
/// </summary>
public sealed record ProduceRefusal
{
    /// <summary>
    /// Null when the refusal does not belong to a single field.
    /// </summary>
    public required ProduceField? Field { get; init; }

    /// <summary>
    /// Reason is set even when Field is null, so every refusal carries a cause.
    /// </summary>
    public required ProduceRefusalReason Reason { get; init; }

    public required string Detail { get; init; }
}
