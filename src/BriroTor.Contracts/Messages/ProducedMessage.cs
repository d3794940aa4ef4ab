namespace BriroTor.Contracts.Messages;

/// <summary>
/// Where an accepted write landed. Timestamp is absent when none was reported.
/// </summary>
public sealed record ProducedMessage
{
    public required string Topic { get; init; }

    public required int Partition { get; init; }

    public required long Offset { get; init; }

    /// <summary>
    /// Required but nullable, so the writer must state it, even as null.
    /// </summary>
    public required DateTimeOffset? Timestamp { get; init; }
}
