namespace BriroTor.Application.Clusters;

/// <summary>What one broker's log-directory read gave you: the dirs it answered, with whatever they hold.</summary>
public sealed record BrokerLogDirs
{
    public required int BrokerId { get; init; }

    /// <summary>
    /// Only the dirs the broker answered, possibly none.
    /// </summary>
    public required IReadOnlyList<LogDir> Dirs { get; init; }
}
