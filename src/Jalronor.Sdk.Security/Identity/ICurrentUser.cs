namespace Jalronor.Sdk.Security.Identity;

using Jalronor.Sdk.Domain.Identifiers;
using Jalronor.Sdk.Security.Authorization;

/// <summary>
/// The person a piece of work is being done for, as it was when they came in.
/// </summary>
/// <remarks>
/// <para>
/// Exactly what their proof said: who they are, what their grant allows, whether they are signed
/// in, and whether their email address was verified.
/// </para>
/// </remarks>
public interface ICurrentUser
{
    /// <summary>
    /// Gets the authenticated user's account id, or null when nobody is signed in.
    /// </summary>
    UserId? Id { get; }

    /// <summary>
    /// Gets the human-readable name for this user.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets what the person is allowed to do.
    /// </summary>
    AccessGrant Access { get; }

    /// <summary>
    /// Gets a value indicating whether someone is logged in and identified.
    /// </summary>
    bool IsAuthenticated { get; }

    /// <summary>
    /// Gets a value indicating whether they showed proof of the email address they signed in
    /// with, at the moment they signed in.
    /// </summary>
    /// <remarks>
    /// See the <see cref="RequiresVerifiedEmailAttribute"/> that decides what requires it.
    /// </remarks>
    bool IsEmailVerified { get; }
}
