namespace Jalronor.Sdk.Security.Authorization;

/// <summary>
/// What the pipeline does with work that declared no permission to be done.
/// </summary>
public enum UndeclaredWork
{
    /// <summary>
    /// Refuses the work.
    /// </summary>
    Deny = 0,

    /// <summary>
    /// Lets the work through.
    /// </summary>
    Allow = 1,
}
