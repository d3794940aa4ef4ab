using Jalronor.Sdk.Domain;
using BriroTor.Domain.Messages;

namespace BriroTor.Application.Messages;

// One read for one record; `Message` is null exactly when `Result` failed.
public sealed record MessageLookup
{
    /// <summary>
    /// Only Found and Refused construct it, which keeps Message and Result paired.
    /// </summary>
    private MessageLookup(WholeMessage? message, Result result)
    {
        Message = message;
        Result = result;
    }

    public WholeMessage? Message { get; }

    public Result Result { get; }

    // What the read assembled.
    public static MessageLookup Found(WholeMessage message)
    {
        // Null is rejected so that a success always carries a message.
        ArgumentNullException.ThrowIfNull(message);
        return new MessageLookup(message, Result.Success());
    }

    // A read that could not start.
    public static MessageLookup Refused(Error error) => new(null, Result.Failure(error));
}
