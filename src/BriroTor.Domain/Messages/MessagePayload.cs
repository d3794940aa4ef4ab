namespace BriroTor.Domain.Messages;

/// <summary>
/// A key or value of one record as a row of the message table shows it: what it is, and one short
/// line of it.
/// </summary>
public sealed record MessagePayload
{
    /// <summary>The most characters of text a summary keeps.</summary>
    public const int SummaryLength = 200;

    /// <summary>The most bytes a binary summary shows in hex.</summary>
    public const int SummaryBytes = 32;

    /// <summary>What the bytes were found to be.</summary>
    public required PayloadKind Kind { get; init; }

    /// <summary>One line of the payload; empty for <see cref="PayloadKind.Null"/> and <see cref="PayloadKind.Empty"/>.</summary>
    public required string Summary { get; init; }

    /// <summary>
    /// Summarises <paramref name="bytes"/>: text on one line with each line break shown as ⏎, binary as
    /// <c>0x</c> and its first bytes in hex; either ends in … when it was shortened.
    /// </summary>
    public static MessagePayload Of(byte[]? bytes)
    {
        if (bytes is null)
        {
            return new MessagePayload { Kind = PayloadKind.Null, Summary = string.Empty };
        }

        if (bytes.Length == 0)
        {
            return new MessagePayload { Kind = PayloadKind.Empty, Summary = string.Empty };
        }

        if (MessageBody.TextOf(bytes) is { } text)
        {
            // "\r\n" is one line break, so it becomes one ⏎.
            var line = text.Replace("\r\n", "⏎", StringComparison.Ordinal).Replace('\n', '⏎').Replace('\r', '⏎');
            return new MessagePayload
            {
                Kind = PayloadKind.Text,
                Summary = line.Length > SummaryLength ? line[..SummaryLength] + "…" : line,
            };
        }

        var shown = bytes.AsSpan(0, Math.Min(bytes.Length, SummaryBytes));
        return new MessagePayload
        {
            Kind = PayloadKind.Binary,
            Summary = "0x" + Convert.ToHexStringLower(shown) + (shown.Length < bytes.Length ? "…" : string.Empty),
        };
    }
}
