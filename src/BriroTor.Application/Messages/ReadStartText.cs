using Jalronor.Sdk.Domain;
using BriroTor.Contracts.Messages;
using BriroTor.Domain.Messages;

namespace BriroTor.Application.Messages;

public static class ReadStartText
{
    // The controls are answerable while they are still being typed, and a start that cannot be read yet is not a refusal to name - there is nothing wrong with it until it is asked for.
    public static MessageRefusalReason? Refusal(ReadFrom from, string? value) => TryRead(from, value, out _, out var error) ? null : Reason(error!);

    /// <summary>
    /// Latest and Earliest ignore the value text. Offset and Timestamp parse it, and their error
    /// explains any refusal.
    /// </summary>
    internal static bool TryRead(ReadFrom from, string? value, out ReadStart start, out Error? error)
    {
        switch (from)
        {
            case ReadFrom.Latest:
                start = ReadStart.Latest;
                error = null;
                return true;
            case ReadFrom.Earliest:
                start = ReadStart.Earliest;
                error = null;
                return true;
            case ReadFrom.Offset:
                return ReadStart.TryOffset(value, out start, out error);
            case ReadFrom.Timestamp:
                // The timestamp is read in the machine's local zone, so the same text can name a
                // different instant on another machine.
                return ReadStart.TryTimestamp(value, TimeZoneInfo.Local, out start, out error);
            default:
                // An unlisted ReadFrom throws instead of refusing, so Refusal throws for it too.
                throw new ArgumentOutOfRangeException(nameof(from), from, "The start is not one Garvotec knows.");
        }
    }

    // The refusal is named by the error's code; any code not listed here is reported as failed.
    internal static MessageRefusalReason Reason(Error error) => error.Code switch
    {
        "garvotec.messages.offset_invalid" => MessageRefusalReason.OffsetInvalid,
        "garvotec.messages.timestamp_invalid" => MessageRefusalReason.TimestampInvalid,
        "garvotec.messages.continuation_invalid" => MessageRefusalReason.ContinuationInvalid,
        "garvotec.messages.topic_gone" => MessageRefusalReason.TopicGone,
        "garvotec.messages.message_gone" => MessageRefusalReason.MessageGone,
        "garvotec.clusters.denied" => MessageRefusalReason.Denied,
        "garvotec.clusters.timed_out" => MessageRefusalReason.TimedOut,
        _ => MessageRefusalReason.Failed,
    };
}
