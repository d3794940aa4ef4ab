namespace BriroTor.Contracts.Connections;

/// <summary>
/// What the shell hears when it hands the write to the owner. No refusals: the
/// owner picked a name from its own dialog and needed no request of its own to do
/// so, and a destination it could not write is the destination's problem.
/// </summary>
public sealed record ExportConnectionsAnswer
{
    public string? Path { get; init; }

    public int Count { get; init; }

    /// <summary>
    /// Only the Saved factory sets Path, after rejecting a blank one; NotSaved leaves Path null and
    /// Count zero.
    /// </summary>
    public bool IsSaved => Path is not null;

    public static ExportConnectionsAnswer Saved(string path, int count)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(path);

        return new ExportConnectionsAnswer
        {
            Path = path,
            Count = count
        };
    }

    public static ExportConnectionsAnswer NotSaved() => new();
}
