namespace BriroTor.Contracts.Connections;

/// <summary>
/// Something about one imported connection that the review should point out, and what it concerns.
/// </summary>
public sealed record ImportWarning
{
    public required ImportWarningKind Kind { get; init; }

    /// <summary>The setting, file or mechanism the warning is about; null when it needs none.</summary>
    public string? Subject { get; init; }
}
