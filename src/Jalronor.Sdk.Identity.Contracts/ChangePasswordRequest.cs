namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Requests that the authenticated user's password be replaced with a new one.
/// </summary>
/// <remarks>
/// At composition level the subject is a staff user. At platform level the
/// subject is an operator, and the rotation applies to every staff user in the
/// platform realm in the same transaction – each staff user carries their own
/// hash, but they are all produced from the single <c>realm_auth_secret</c>.
/// </remarks>
public sealed record ChangePasswordRequest
{
	/// <summary>The password currently imprinted on the authenticated user's account.</summary>
	public string CurrentPassword { get; init; }

	/// <summary>The replacement password. Its length must satisfy the tenant's password-length floor.</summary>
	public string NewPassword { get; init; }

	/// <summary>Renders the request with both passwords masked.</summary>
	public override string ToString() =>
		"ChangePasswordRequest { CurrentPassword = ********, NewPassword = ******** }";
}
