namespace BriroTor.Domain.Messages;

/// <summary>One record as the cluster holds it, with its key, headers and value fully decoded.</summary>
public sealed record WholeMessage
{
    /// <summary>The partition the record was written to.</summary>
    public required int Partition { get; init; }

    /// <summary>The position of the record within <see cref="Partition"/>.</summary>
    public required long Offset { get; init; }

    /// <summary>The moment the record carries, if any; <see cref="TimestampKind"/> says how it came to carry it.</summary>
    public required DateTimeOffset? Timestamp { get; init; }

    /// <summary>How <see cref="Timestamp"/> came to be set.</summary>
    public required TimestampKind TimestampKind { get; init; }

    /// <summary>The key, whole.</summary>
    public required MessageBody Key { get; init; }

    /// <summary>The headers, whole and in the record's order.</summary>
    public required IReadOnlyList<MessageHeader> Headers { get; init; }

    /// <summary>The value, whole.</summary>
    public required MessageBody Value { get; init; }

    /// <summary>The size of the record; see <see cref="MessageSize"/>.</summary>
    public required MessageSize Size { get; init; }
}
