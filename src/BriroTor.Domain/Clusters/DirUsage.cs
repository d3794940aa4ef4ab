namespace BriroTor.Domain.Clusters;

/// <summary>
/// On-disk usage in bytes, plus the total and free space of the volume, when known.
/// </summary>
public sealed record DirUsage
{
    public required long Bytes { get; init; }

    /// <summary>
    /// Required yet nullable, like DiskFree: callers must set it, passing null when unknown.
    /// </summary>
    public required long? DiskTotal { get; init; }

    public required long? DiskFree { get; init; }
}
