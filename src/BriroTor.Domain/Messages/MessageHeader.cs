namespace BriroTor.Domain.Messages;

/// <summary>One header of a record: its name and its value, decoded like a key or a value.</summary>
public sealed record MessageHeader
{
    /// <summary>The header's name.</summary>
    public required string Name { get; init; }

    /// <summary>The header's value.</summary>
    public required MessageBody Value { get; init; }
}
