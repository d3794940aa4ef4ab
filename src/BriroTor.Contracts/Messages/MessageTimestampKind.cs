namespace BriroTor.Contracts.Messages;

/// <summary>
/// Implicit numbering: inserting or reordering members changes their values.
/// </summary>
public enum MessageTimestampKind
{
    Created,
    Logged,
    Unavailable,
}
