namespace BriroTor.Contracts.Messages;

/// <summary>a record or a named refusal.</summary>
public sealed record MessageAnswer
{
    /// <summary>the record, when one was found.</summary>
    public MessageDetail? Message { get; init; }

    /// <summary>the refusal, when it was not.</summary>
    public MessageRefusal? Refusal { get; init; }

    /// <summary>an answer carrying its record.</summary>
    public static MessageAnswer Found(MessageDetail message)
    {
        // a null record would leave both parts null, an answer neither found nor refused.
        ArgumentNullException.ThrowIfNull(message);
        return new MessageAnswer { Message = message };
    }

    /// <summary>an answer carrying its refusal.</summary>
    public static MessageAnswer Refused(MessageRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        // `Message` stays null here, so exactly one part is set.
        return new MessageAnswer { Refusal = refusal };
    }
}
