namespace BriroTor.Contracts.Messages;

/// <summary>
/// Implicit numbering; Null is zero, so an unset payload view reads as null.
/// </summary>
public enum PayloadViewKind
{
    Null,
    Empty,
    Text,
    Binary,
}
