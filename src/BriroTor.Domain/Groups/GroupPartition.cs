namespace BriroTor.Domain.Groups;

/// <summary>One topic partition, the unit of a group's commits and assignments.</summary> 
public sealed record GroupPartition
{
    /// <summary>The topic.</summary> 
    public required string Topic { get; init; }

    /// <summary>The partition.</summary> 
    public required int Partition { get; init; }
}
