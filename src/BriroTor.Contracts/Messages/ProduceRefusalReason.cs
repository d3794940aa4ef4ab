namespace BriroTor.Contracts.Messages;

/// <summary>
/// Explicit numbers; add new reasons after Failed.
/// </summary>
public enum ProduceRefusalReason
{
    PartitionOutOfRange = 0,
    TooLarge = 1,
    TopicGone = 2,
    Denied = 3,
    TimedOut = 4,
    Failed = 5,
}
