namespace BriroTor.Contracts.Messages;

/// <summary>
/// Built through Read or Refused, an answer holds either read rows or a refusal, not both.
/// </summary>
public sealed record MessagesAnswer
{
    /// <summary>
    /// Every row that was read. Empty is a real answer — an empty topic that was read cleanly.
    /// </summary>
    public IReadOnlyList<MessageRow> Messages { get; init; }

    /// <summary>
    /// True when more rows existed than were handed over.
    /// </summary>
    public bool LimitReached { get; init; }

    /// <summary>
    /// Which page this is, from 1. Defaults to 1.
    /// </summary>
    public int Page { get; init; } = 1;

    /// <summary>
    /// Where the next page starts, or nothing when there is no next page.
    /// </summary>
    public string? Next { get; init; }

    /// <summary>
    /// Why there was no answer at all, or nothing when the messages were read.
    /// </summary>
    public MessageRefusal? Refusal { get; init; }

    public static MessagesAnswer Read(
        IReadOnlyList<MessageRow> messages, bool limitReached, int page, string? next)
    {
        ArgumentNullException.ThrowIfNull(messages);
        // Pages count from 1, so a page of 0 or below is rejected.
        ArgumentOutOfRangeException.ThrowIfLessThan(page, 1);

        return new MessagesAnswer
        {
            Messages = messages,
            LimitReached = limitReached,
            Page = page,
            Next = next,
        };
    }

    public static MessagesAnswer Refused(MessageRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        // A refused answer leaves Messages unset, so it is null, and Page keeps its default of 1.
        return new MessagesAnswer { Refusal = refusal };
    }
}
