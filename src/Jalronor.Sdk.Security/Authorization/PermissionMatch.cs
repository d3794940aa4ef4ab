namespace Jalronor.Sdk.Security.Authorization;

/// <summary>
/// How a grant is compared with the accesses a request declares.
/// </summary>
public enum PermissionMatch
{
    /// <summary>
    /// Every declared access is required.
    /// </summary>
    All = 0,

    /// <summary>
    /// Any one declared access is enough.
    /// </summary>
    Any = 1,
}
