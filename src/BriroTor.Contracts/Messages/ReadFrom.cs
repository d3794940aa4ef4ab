namespace BriroTor.Contracts.Messages;

/// <summary>
/// Latest is zero, so reading defaults to the newest messages.
/// </summary>
public enum ReadFrom
{
    Latest = 0,
    Earliest = 1,
    Offset = 2,
    Timestamp = 3,
}
