namespace BriroTor.Contracts.Connections;

/// <summary>
/// Every saved connection, and where an unreadable connections file was moved to when one was.
/// </summary>
public sealed record SavedConnections
{
    public required IReadOnlyList<SavedConnectionSummary> Connections { get; init; }

    /// <summary>
    /// Where the connections file that could not be read was moved aside to, so the person can be
    /// told; null when the file was read.
    /// </summary>
    public string? UnreadableFileMovedTo { get; init; }
}
