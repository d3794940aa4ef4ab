namespace BriroTor.Contracts.Groups;

/// <summary>
/// Explicit numbers keep exchanged values stable; append new reasons at the end.
/// </summary>
public enum ConsumerGroupRefusalReason
{
    GroupGone = 0,
    Denied = 1,
    TimedOut = 2,
    Failed = 3,
    HasMembers = 4,
}
