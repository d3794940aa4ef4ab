namespace BriroTor.Domain.Messages;

/// <summary>
/// One page of messages as <see cref="ReadRequest.Arrange"/> laid it out, and where the next page
/// starts.
/// </summary>
public sealed record MessagesRead
{
    /// <summary>The page, in the order it is shown.</summary>
    public required IReadOnlyList<Message> Messages { get; init; }

    /// <summary>Whether as many messages were gathered as the request's limit.</summary>
    public required bool LimitReached { get; init; }

    /// <summary>Where the page after this one starts; <c>null</c> when nothing is left to read.</summary>
    public ReadStart? Next { get; init; }
}
