namespace BriroTor.Contracts.Connections;

/// <summary>
/// One saved connection as the lists show it: no secret, only whether one is held and which are
/// missing.
/// </summary>
public sealed record SavedConnectionSummary
{
    public required Guid Id { get; init; }

    public required string Name { get; init; }

    /// <summary>The bootstrap servers as one line of text.</summary>
    public required string Servers { get; init; }

    public required ConnectionProtocol Protocol { get; init; }

    /// <summary>The SASL mechanism; null for a connection that needs none.</summary>
    public ConnectionMechanism? Mechanism { get; init; }

    public string? Username { get; init; }

    /// <summary>Whether a password is held in the vault for this connection.</summary>
    public bool HasPassword { get; init; }

    public required string Initials { get; init; }

    public required ConnectionColor Color { get; init; }

    /// <summary>The folder the connection sits in; null for one at the top level.</summary>
    public string? Folder { get; init; }

    public bool Favorite { get; init; }

    /// <summary>
    /// The secrets the connection needs that are not in the vault. Defaults to empty, never null.
    /// </summary>
    public IReadOnlyList<ConnectionField> MissingSecrets { get; init; } = [];
}
