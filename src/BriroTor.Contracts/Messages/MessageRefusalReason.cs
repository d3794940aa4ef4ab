namespace BriroTor.Contracts.Messages;

/// <summary>
/// Explicit numbers keep exchanged values stable; append new reasons.
/// </summary>
public enum MessageRefusalReason
{
    OffsetInvalid = 0,
    TimestampInvalid = 1,
    TopicGone = 2,
    MessageGone = 3,
    Denied = 4,
    TimedOut = 5,
    ContinuationInvalid = 6,
    Failed = 7,
}
