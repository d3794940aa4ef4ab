namespace Jalronor.Sdk.Security.Authorization;

using Jalronor.Sdk.Domain;

/// <summary>
/// The codes authorization fails with, and the errors that carry them.
/// </summary>
/// <remarks>
/// <para>
/// What is here is only what the pipeline can say: there is no user, the user may not, and
/// the request never declared what it needs.
/// </para>
/// <para>
/// The codes are stable. A host that reacts to one is compiled against the string.
/// </para>
/// </remarks>
public static class AuthorizationErrors
{
    /// <summary>
    ///   The code of <see cref="PermissionDenied"/>.
    /// </summary>
    public const string PermissionDeniedCode = "security.permission_denied";

    /// <summary>
    /// The error that says the user is not allowed what the work takes.
    /// </summary>
    public static readonly Error PermissionDenied = new()
    {
        Code = PermissionDeniedCode,
        Message = "The user is not allowed to ask for this work.",
    };

    /// <summary>
    /// The error that says the user is allowed none of the things the work takes, and which of
    /// them is missing.
    /// </summary>
    /// <param name="missing">The accesses the user's grant does not allow.</param>
    /// <param name="matching">
    /// <see cref="PermissionMatch.Any"/> when the work takes any one of them, which changes the
    /// sentence.
    /// </param>
    /// <returns>
    /// An error naming the missing accesses, or <see cref="PermissionDenied"/> when none are named.
    /// </returns>
    public static Error PermissionDeniedFor(IReadOnlyCollection<Access> missing, PermissionMatch matching)
    {
        ArgumentNullException.ThrowIfNull(missing);

        // An empty list would read "This work takes , and ...", so the shared unnamed error is
        // returned instead, the same instance each time.
        if (missing.Count == 0)
        {
            return PermissionDenied;
        }

        // Listed in the collection's own order, each by its ToString.
        var listed = string.Join(", ", missing.Select(static access => access.ToString()));

        // The code is PermissionDeniedCode either way, so a host keyed on it cannot tell the named
        // refusal from the unnamed one. One missing access under Any gets the plain sentence,
        // because "any one of" a single item says nothing more.
        return new Error
        {
            Code = PermissionDeniedCode,
            Message = matching == PermissionMatch.Any && missing.Count > 1
                ? "This work takes any one of " + listed + ", and the user has none of them."
                : "This work takes " + listed + ", and the user does not have it.",
        };
    }

    /// <summary>
    /// The error that says there is nobody for the work to be done for.
    /// </summary>
    public static readonly Error NotAuthenticated = new()
    {
        Code = "security.not_authenticated",
        Message = "This work is done on behalf of somebody, and nobody is signed in.",
    };

    /// <summary>
    /// The error that says the request never declared what it is allowed to do, and so cannot be
    /// done.
    /// </summary>
    public static readonly Error NoPermissionDeclared = new()
    {
        Code = "security.no_permission_declared",
        Message = "This work says nothing of the permission it takes, and work nobody decided upon is not done.",
    };
}
