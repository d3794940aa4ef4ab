namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// One resolved (permission, level) pair in a member-access response.
/// </summary>
public sealed record HeldAccessResponse
{
    public required string Permission { get; init; }

    public required string Level { get; init; }

    /// <summary>
    /// Formats as permission:level, so Permission "read" with Level "full" prints read:full.
    /// </summary>
    public override string ToString() => $"{Permission}:{Level}";
}
