using System.Globalization;
using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Messages;

/// <summary>
/// The errors of reading and writing messages, one code for each. Where an error concerns a field
/// of the produce form, its first subject names that field.
/// </summary>
public static class MessageErrors
{
    /// <summary>The subject naming the partition field.</summary>
    public const string PartitionField = "partition";

    /// <summary>The subject naming the value field.</summary>
    public const string ValueField = "value";

    public const string OffsetInvalidCode = "garvotec.messages.offset_invalid";

    public const string TimestampInvalidCode = "garvotec.messages.timestamp_invalid";

    public const string LimitInvalidCode = "garvotec.messages.limit_invalid";

    public const string ContinuationInvalidCode = "garvotec.messages.continuation_invalid";

    public const string TopicGoneCode = "garvotec.messages.topic_gone";

    public const string MessageGoneCode = "garvotec.messages.message_gone";

    public const string PartitionOutOfRangeCode = "garvotec.messages.partition_out_of_range";

    public const string TooLargeCode = "garvotec.messages.too_large";

    /// <param name="partitions">How many partitions the topic has; it is also a subject.</param>
    public static Error PartitionOutOfRange(int partitions) => new()
    {
        Code = PartitionOutOfRangeCode,
        Message = $"The topic has partitions 0 to {partitions - 1}.",
        Subjects = [PartitionField, partitions.ToString(CultureInfo.InvariantCulture)],
    };

    /// <summary>
    /// Without a detail the message states the editor's own limit; with one it is the broker's
    /// wording.
    /// </summary>
    public static Error TooLarge(string detail = "") => new()
    {
        Code = TooLargeCode,
        Message = detail.Length > 0
            ? detail
            : $"The key and value together have at most {OutgoingMessage.MaximumBytes} bytes.",
        Subjects = [ValueField],
    };

    public static Error OffsetInvalid() => new()
    {
        Code = OffsetInvalidCode,
        Message = "An offset is a whole number of zero or more.",
    };

    public static Error TimestampInvalid() => new()
    {
        Code = TimestampInvalidCode,
        Message = $"A moment is written as {string.Join(" or ", ReadStart.TimestampFormats)}.",
    };

    public static Error LimitInvalid() => new()
    {
        Code = LimitInvalidCode,
        Message = $"A reading is limited to {string.Join(", ", ReadRequest.Limits)} messages.",
    };

    public static Error ContinuationInvalid() => new()
    {
        Code = ContinuationInvalidCode,
        Message = "The next page does not belong to this reading.",
    };

    public static Error TopicGone(string detail) => new()
    {
        Code = TopicGoneCode,
        Message = detail,
    };

    public static Error MessageGone(string detail) => new()
    {
        Code = MessageGoneCode,
        Message = detail,
    };
}
