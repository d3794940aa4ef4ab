namespace BriroTor.Contracts.Connections;

/// <summary>
/// One field of a connection that was refused, and why.
/// </summary>
public sealed record ConnectionRefusal
{
    /// <summary>Which field was refused.</summary>
    public required ConnectionField Field { get; init; }

    /// <summary>
    /// Required, so every refusal carries its cause as well as its field.
    /// </summary>
    public required ConnectionRefusalReason Reason { get; init; }
}
