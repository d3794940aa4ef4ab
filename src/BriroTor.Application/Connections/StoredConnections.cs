using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>What sits in connections.json: every connection, and — when the file could not be trusted
/// — the reason it was moved aside.</summary>
public sealed record StoredConnections
{
    /// <summary>
    /// Required, so a store always names its list, even when that list is empty.
    /// </summary>
    public required IReadOnlyList<ClusterConnection> Connections { get; init; }

    /// <summary>An optional human-readable explanation shown at first start; null on a healthy start.</summary>
    public string? MovedAside { get; init; }
}
