namespace BriroTor.Contracts.Messages;

/// <summary>
/// Null is zero, so a default body view means null rather than empty.
/// </summary>
public enum BodyViewKind
{
    Null = 0,
    Empty = 1,
    Json = 2,
    Text = 3,
    Binary = 4,
}
