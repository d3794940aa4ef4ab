namespace BriroTor.Contracts.Messages;

/// <summary>one Kafka header as the curator sees it — its name, and its value in the same form a
/// key or a value takes.</summary>
public sealed record HeaderView
{
    /// <summary>the header's name.</summary>
    public required string Name { get; init; }

    /// <summary>the header's value.</summary>
    public required BodyView Value { get; init; }
}
