namespace BriroTor.Domain.Groups;

/// <summary>One member of a consumer group.</summary> 
public sealed record GroupMember
{
    /// <summary>The broker-assigned member id.</summary> 
    public required string MemberId { get; init; }

    /// <summary>The client's configured id.</summary> 
    public required string ClientId { get; init; }

    /// <summary>The client host.</summary> 
    public required string Host { get; init; }

    /// <summary>The partitions assigned to this member.</summary> 
    public required IReadOnlyList<GroupPartition> Assignments { get; init; }
}
