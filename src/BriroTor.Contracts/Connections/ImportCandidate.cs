namespace BriroTor.Contracts.Connections;

/// <summary>
/// One connection out of an archive as the opened review sees it.
/// <see cref="Name"/> is the one the user can change; <see cref="NameInFile"/>
/// is what the archive listed and what a rename is measured against.
/// </summary>
public sealed record ImportCandidate
{
    public required Guid Id { get; init; }

    /// <summary>Zero-based position in the archive, which a partial failure names.</summary>
    public required int Index { get; init; }

    public required string Name { get; init; }

    public required string NameInFile { get; init; }

    public required string Servers { get; init; }

    public required ConnectionProtocol Protocol { get; init; }

    public required string Initials { get; init; }

    public required ConnectionColor Color { get; init; }

    public string? Folder { get; init; }

    public bool Favorite { get; init; }

    /// <summary>
    /// These lists default to empty, so a candidate with nothing missing holds empty lists rather
    /// than null.
    /// </summary>
    public IReadOnlyList<ConnectionField> MissingSecrets { get; init; } = [];

    public IReadOnlyList<string> MissingFiles { get; init; } = [];

    public IReadOnlyList<ImportWarning> Warnings { get; init; } = [];

    /// <summary>
    /// Ordinal comparison, so a change of case alone, such as "prod" to "Prod", counts as a rename.
    /// </summary>
    public bool Renamed => !string.Equals(Name, NameInFile, StringComparison.Ordinal);
}
