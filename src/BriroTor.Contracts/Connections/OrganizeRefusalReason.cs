namespace BriroTor.Contracts.Connections;

/// <summary>
/// ConnectionGone is 4 here but 12 in ConnectionRefusalReason; the two are not interchangeable by
/// number.
/// </summary>
public enum OrganizeRefusalReason
{
    FolderRequired = 0,
    FolderTooLong = 1,
    FolderHasSlash = 2,
    FolderTaken = 3,
    ConnectionGone = 4,
}
