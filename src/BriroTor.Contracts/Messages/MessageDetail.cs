namespace BriroTor.Contracts.Messages;

/// <summary>one record of a partition, at one offset — its place, its key and value, its headers,
/// its stamp and its size.</summary>
public sealed record MessageDetail
{
    /// <summary>the partition read.</summary>
    public required int Partition { get; init; }

    /// <summary>the offset read.</summary>
    public required long Offset { get; init; }

    /// <summary>the record's timestamp, or `null` when there is none. `TimestampKind` is what kind
    /// it is.</summary>
    public required DateTimeOffset? Timestamp { get; init; }

    /// <summary>the timestamp's kind.</summary>
    public required MessageTimestampKind TimestampKind { get; init; }

    /// <summary>the key.</summary>
    public required BodyView Key { get; init; }

    /// <summary>the headers.</summary>
    public required IReadOnlyList<HeaderView> Headers { get; init; }

    /// <summary>the value.</summary>
    public required BodyView Value { get; init; }

    /// <summary>the record's total byte length.</summary>
    public required long Size { get; init; }

    /// <summary>the human rendering of `Size`.</summary>
    public required string SizeShown { get; init; }
}
