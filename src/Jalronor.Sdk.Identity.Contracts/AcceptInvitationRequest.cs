namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Redeems a platform-issued invitation against Identity's opaque token. The
/// cleartext token reaches Identity exactly once, on this call.
/// </summary>
/// <remarks>
/// Identity mints the user, consumes the token in the same transaction (single
/// use, TTL, tenant binding), and - when <see cref="Code"/> is supplied - checks
/// the one-time code in the same database transaction. There is no activation
/// step and no email click belongs to this path: the delivery tier CONTAINS the
/// token's exposure to that handful of requests, it does not expose it.
///
/// Identity rehashes this request's tenant inside that transaction and refuses a
/// cross-tenancy invitation with an identity whose outcome is
/// indistinguishable from any other invalid token - the Tenancy session filter
/// never rehashes this route, so the transaction boundary is the control.
/// </remarks>
public sealed record AcceptInvitationRequest
{
	/// <summary>
	/// The cleartext token from the invitation URL. Never a grant surface: it
	/// identifies an offer the tenant already extended.
	/// </summary>
	public string Token { get; init; }

	/// <summary>The accepting user's display name.</summary>
	public string DisplayName { get; init; }

	/// <summary>The accounts home realm's only credential.</summary>
	public string Password { get; init; }

	/// <summary>
	/// The one-time code from the invitee's inbox. Required exactly when the
	/// tenant policy gates acceptance behind email; forbidden when it does not.
	/// </summary>
	public string? Code { get; init; }

	/// <summary>Renders the request with the token, password and code masked.</summary>
	public override string ToString() =>
		$"AcceptInvitationRequest {{ Token = ********, DisplayName = {DisplayName}, Password = ********, Code = ******** }}";
}
