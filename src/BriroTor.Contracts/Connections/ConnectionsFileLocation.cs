namespace BriroTor.Contracts.Connections;

/// <summary>Where one source's connections file is, or where it would be.</summary>
public sealed record ConnectionsFileLocation
{
    /// <summary>Full path of the file. It may not exist.</summary>
    public string? Path { get; init; }
}
