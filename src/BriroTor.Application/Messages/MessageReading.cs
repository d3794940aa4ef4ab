using Jalronor.Sdk.Domain;
using BriroTor.Domain.Messages;

namespace BriroTor.Application.Messages;

// One reading done: what was read, and how it ended.
public sealed record MessageReading
{
    /// <summary>
    /// Only Read and Refused construct it, which keeps Messages null exactly when Result failed.
    /// </summary>
    private MessageReading(MessagesRead? read, Result result)
    {
        Messages = read;
        Result = result;
    }

    // What was read; null exactly when `Result` failed.
    public MessagesRead? Messages { get; }

    public Result Result { get; }

    // A reading done.
    public static MessageReading Read(MessagesRead read)
    {
        // Null is rejected so that a success always carries what was read.
        ArgumentNullException.ThrowIfNull(read);
        return new MessageReading(read, Result.Success());
    }

    // A reading that could not start.
    public static MessageReading Refused(Error error) => new(null, Result.Failure(error));
}
