namespace Jalronor.Sdk.Security.Execution;

using Jalronor.Sdk.Security.Identity;

/// <summary>
/// What a piece of work is being done within: the person it is done for.
/// </summary>
public interface IExecutionContext
{
    /// <summary>
    /// Gets the person the work is done for, signed in or not.
    /// </summary>
    ICurrentUser User { get; }
}
