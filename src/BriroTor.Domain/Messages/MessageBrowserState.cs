/*
 * Read start kinds and timestamp kinds; Latest and Created are the zero values.
 */
namespace BriroTor.Domain.Messages;

public enum ReadStartKind
{
    Latest,
    Earliest,
    Offset,
    Timestamp,
    Continue
}

public enum TimestampKind
{
    Created,
    Logged,
    Unavailable
}
