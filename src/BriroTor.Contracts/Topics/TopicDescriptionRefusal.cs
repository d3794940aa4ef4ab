namespace BriroTor.Contracts.Topics;

/// <summary>
/// Why an in-app topic-settings read was refused.
/// </summary>
public sealed record TopicDescriptionRefusal
{
    /// <summary>Why the read was refused, in stable vocabulary.</summary>
    public required TopicDescriptionRefusalReason Reason { get; init; }

    /// <summary>What went wrong, in words.</summary>
    public required string Detail { get; init; }
}
