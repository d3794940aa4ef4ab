namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Asks which realm serves the account a sign-in email address names.
/// </summary>
/// <remarks>
/// Anonymous by construction: the whole point is to discover which realm to
/// sign in to, so no realm exists yet in which the caller could be someone.
/// <para>
/// The answer never discloses whether the address is registered. A name with no
/// account has no route, and the caller is told to fall back to the shared
/// platform realm rather than to an error that would confirm enumeration.
/// </para>
/// </remarks>
public sealed record DiscoverRealmRequest
{
	/// <summary>The candidate sign-in email address.</summary>
	public string Email { get; init; }
}
