namespace BriroTor.Contracts.Connections;

/// <summary>
/// What one source's connections file holds, as the import port read it.
/// </summary>
/// <remarks>
/// <para>
/// Unreadable is its own outcome rather than an empty list: a file we failed to read and a file that holds no
/// connections are different answers.
/// </para>
/// <para>
/// Connections is empty when <see cref="IsReadable"/> is false.
/// </para>
/// </remarks>
public sealed record ConnectionsFileReading
{
    /// <summary>
    /// Defaults to empty, so Unreadable() yields an empty list rather than null.
    /// </summary>
    public IReadOnlyList<ImportCandidate> Connections { get; init; } = Array.Empty<ImportCandidate>();

    /// <summary>False when the import port could not determine what the file holds.</summary>
    public bool IsReadable { get; init; }

    /// <summary>The file's entries; an empty list when <paramref name="connections" /> holds none.</summary>
    /// <exception cref="ArgumentNullException"><paramref name="connections" /> is null.</exception>
    public static ConnectionsFileReading Read(IReadOnlyList<ImportCandidate> connections)
    {
        // A readable result must carry a list, even an empty one. Null is not taken to mean
        // "none".
        ArgumentNullException.ThrowIfNull(connections);

        // Read is the only place that sets IsReadable to true. Its default of false is what marks
        // Unreadable.
        return new ConnectionsFileReading { Connections = connections, IsReadable = true };
    }

    /// <summary>An unreadable file: not an empty one, where no connections were in fact read.</summary>
    public static ConnectionsFileReading Unreadable()
        => new();
}
