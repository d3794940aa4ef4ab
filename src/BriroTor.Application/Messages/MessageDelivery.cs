using Jalronor.Sdk.Domain;
using BriroTor.Domain.Messages;

namespace BriroTor.Application.Messages;

// One attempted delivery: the record that went to the topic and what happened.
public sealed record MessageDelivery
{
    /// <summary>
    /// Only the two factories construct it, which keeps Written null exactly when Result failed.
    /// </summary>
    private MessageDelivery(WrittenMessage? written, Result result)
    {
        Written = written;
        Result = result;
    }

    // `Written` is null exactly when `Result` failed.
    public WrittenMessage? Written { get; }

    public Result Result { get; }

    // A landed record.
    public static MessageDelivery Delivered(WrittenMessage written)
    {
        // A null record would break that pairing, so it is rejected.
        ArgumentNullException.ThrowIfNull(written);
        return new MessageDelivery(written, Result.Success());
    }

    // A refused delivery.
    public static MessageDelivery Refused(Error error) => new(null, Result.Failure(error));
}
