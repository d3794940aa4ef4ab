namespace BriroTor.Domain.Groups;

/// <summary>The member that owns a partition, carried down to the lag row.</summary> 
public sealed record PartitionOwner
{
    /// <summary>The client's configured id.</summary> 
    public required string ClientId { get; init; }

    /// <summary>The client host.</summary> 
    public required string Host { get; init; }
}
