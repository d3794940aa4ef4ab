namespace BriroTor.Domain.Groups;

/// <summary>One partition's commit, end, and lag within a group.</summary> 
public sealed record PartitionLag
{
    /// <summary>The topic.</summary> 
    public required string Topic { get; init; }

    /// <summary>The partition.</summary> 
    public required int Partition { get; init; }

    /// <summary>The last committed offset, when the group has one.</summary> 
    public required long? Committed { get; init; }

    /// <summary>The partition's high watermark.</summary> 
    public required long EndOffset { get; init; }

    /// <summary>The assigned member, when a member owns the partition.</summary> 
    public required PartitionOwner? Member { get; init; }

    /// <summary>The lag behind the end - unknown when nothing is committed.</summary> 
    public long? Lag => Committed is { } offset ? Math.Max(0, EndOffset - offset) : null;
}
