namespace BriroTor.Domain.Messages;

/// <summary>Where a write put the record.</summary>
public sealed record WrittenMessage
{
    /// <summary>The partition the record was written to.</summary>
    public required int Partition { get; init; }

    /// <summary>The position the record was given within <see cref="Partition"/>.</summary>
    public required long Offset { get; init; }

    /// <summary>The timestamp the cluster stamped the record with, if it reported one.</summary>
    public required DateTimeOffset? Timestamp { get; init; }
}
