using System.Collections.Generic;

namespace BriroTor.Application.Clusters;

/// <summary>
/// One log directory a broker answered with, its size on disk and the partitions it holds.
/// </summary>
public sealed record LogDir
{
    /// <summary>
    /// The directory's path on the broker.
    /// </summary>
    public required string Path { get; init; }

    /// <summary>
    /// Zero when the broker could read the directory, otherwise the error that bars its size.
    /// </summary>
    public required short ErrorCode { get; init; }

    /// <summary>
    /// Every byte the directory's filesystem holds, or <c>null</c> when the broker did not say.
    /// </summary>
    public required long? TotalBytes { get; init; }

    /// <summary>
    /// Every byte the directory may still use, or <c>null</c> when the broker did not say.
    /// </summary>
    public required long? UsableBytes { get; init; }

    /// <summary>
    /// The partitions the directory holds, in the order the broker listed them.
    /// </summary>
    public required IReadOnlyList<LogDirPartition> Partitions { get; init; }
}

/// <summary>
/// One partition a log directory holds.
/// </summary>
public sealed record LogDirPartition
{
    /// <summary>
    /// The topic the partition belongs to.
    /// </summary>
    public required string Topic { get; init; }

    /// <summary>
    /// The partition's number within its topic.
    /// </summary>
    public required int Partition { get; init; }

    /// <summary>
    /// The bytes the partition occupies.
    /// </summary>
    public required long Size { get; init; }

    /// <summary>
    /// How far the partition's future replica still trails its current one.
    /// </summary>
    public required long OffsetLag { get; init; }

    /// <summary>
    /// Whether the directory carries the partition's future replica.
    /// </summary>
    public required bool IsFuture { get; init; }
}
