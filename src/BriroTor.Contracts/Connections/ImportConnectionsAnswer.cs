namespace BriroTor.Contracts.Connections;

/// <summary>
/// The ids of the connections an import saved, or that the file could not be read at all.
/// </summary>
public sealed record ImportConnectionsAnswer
{
    /// <summary>The connections saved, in the file's order. Empty when the file was unreadable.</summary>
    public IReadOnlyList<Guid> Imported { get; init; } = [];

    /// <summary>
    /// True when the file could not be read, which differs from a readable file that held nothing
    /// to import.
    /// </summary>
    public bool IsUnreadable { get; init; }

    public static ImportConnectionsAnswer Saved(IReadOnlyList<Guid> imported)
    {
        ArgumentNullException.ThrowIfNull(imported);
        return new ImportConnectionsAnswer { Imported = imported };
    }

    public static ImportConnectionsAnswer Unreadable() => new() { IsUnreadable = true };
}
