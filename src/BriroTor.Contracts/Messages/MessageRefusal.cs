namespace BriroTor.Contracts.Messages;

/// <summary>a reason coming back empty-handed, named so the desktop shows the curator what was
/// refused and why.</summary>
public sealed record MessageRefusal
{
    /// <summary>the kind of reason.</summary>
    public required MessageRefusalReason Reason { get; init; }

    /// <summary>the reason's own words, for the curator.</summary>
    public required string Detail { get; init; }
}
