namespace BriroTor.Contracts.Sessions;

/// <summary>
/// Implicit numbering: reordering members changes their values and the default, which is Messages.
/// </summary>
public enum SessionSection
{
    Messages,
    Partitions,
    Configuration,
}
