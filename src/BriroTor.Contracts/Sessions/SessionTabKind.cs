namespace BriroTor.Contracts.Sessions;

/// <summary>
/// Implicit numbering; Topic is zero and is the default tab kind.
/// </summary>
public enum SessionTabKind
{
    Topic,
    Group,
    Message,
}
