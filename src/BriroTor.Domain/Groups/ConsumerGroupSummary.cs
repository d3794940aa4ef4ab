namespace BriroTor.Domain.Groups;

/// <summary>One consumer group as the list shows it.</summary> 
public sealed record ConsumerGroupSummary
{
    /// <summary>The group id.</summary> 
    public required string Id { get; init; }

    /// <summary>The protocol state.</summary> 
    public required ConsumerGroupState State { get; init; }
}
