namespace BriroTor.Contracts.Messages;

/// <summary>
/// One message as it is shown: where it sits, when, how big, and its key and payload, each
/// described as a PayloadView.
///
/// The size is carried twice. Size is the number, for comparing and sorting. SizeShown is the same
/// size as text for the reader.
///
/// The timestamp is optional; when it is absent, TimestampKind says why.
/// </summary>
public sealed record MessageRow
{
    public required int Partition { get; init; }

    public required long Offset { get; init; }

    /// <summary>
    /// Required yet nullable, so every row must set it, even to null, and TimestampKind then says
    /// why it is absent.
    /// </summary>
    public required DateTimeOffset? Timestamp { get; init; }

    /// <summary>
    /// What Timestamp is, including the case where no time was recorded.
    /// </summary>
    public required MessageTimestampKind TimestampKind { get; init; }

    public required PayloadView Key { get; init; }

    public required PayloadView Value { get; init; }

    /// <summary>
    /// Sort and compare on this number, not on SizeShown, which is text.
    /// </summary>
    public required long Size { get; init; }

    /// <summary>
    /// Size as text for the reader. Size stays beside it for anything that wants to compare or
    /// sort rather than read.
    /// </summary>
    public required string SizeShown { get; init; }
}
