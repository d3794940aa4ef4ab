namespace BriroTor.Domain.Topics;

/// <summary>The offset up to which one partition's records are deleted.</summary>
public sealed record PartitionEnd
{
    public required int Partition { get; init; }

    /// <summary>The first offset kept; every record below it is deleted.</summary>
    public required long Offset { get; init; }
}
