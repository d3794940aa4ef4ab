namespace Jalronor.Sdk.Security.Authorization;

using Jalronor.Sdk.Domain;

/// <summary>
/// Raised when authorization says a handler is not allowed to run, and therefore does not.
/// </summary>
/// <remarks>
/// <para>
/// The <see cref="Error"/> carries the same code and message the pipeline would have returned, so
/// the host that calls it sees no difference whether it returned a result or threw one.
/// </para>
/// </remarks>
public sealed class AuthorizationDeniedException : Exception
{
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    /// <param name="error">The error the pipeline would have returned.</param>
    public AuthorizationDeniedException(Error error)
        : base(MessageOf(error))
    {
        Error = error;
    }

    /// <summary>
    /// Gets the error the pipeline would have returned, coded and explained.
    /// </summary>
    public Error Error { get; }

    /// <summary>
    /// Runs in the base call, before the constructor body, so error is null-checked here or not at
    /// all.
    /// </summary>
    private static string MessageOf(Error error)
    {
        ArgumentNullException.ThrowIfNull(error);
        // Gives, for example, "security.not_authenticated: This work is done on behalf of
        // somebody, ...".
        return error.Code + ": " + error.Message;
    }
}
