using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Returned after a successful password login or a refresh-token exchange.
/// </summary>
/// <remarks>
/// <see cref="TenantId"/> identifies the composing tenant the session was
/// established against. The caller needs it to stamp the <c>X-Tenant-Id</c>
/// header on subsequent requests without parsing the access-token JWT — same
/// rationale as <see cref="SessionResponse.TenantId"/>: the consuming React SDK
/// persists this blob and re-uses it across reloads.
///
/// For the platform tenant there is no RLS or query filtering — the platform
/// tenant owns tables in the platform database directly with no <c>tenant_id</c>
/// column, and the EF Core query filter short-circuits on platform
/// mode. Tenant-specific identity for RLS applies under composition mode, where
/// every query is filtered by <c>tenant_id = current_setting('app.tenant_id')</c>.
/// </remarks>
public sealed record AccessResponse
{
	/// <summary>The issued JWT access token (bearer).</summary>
	public required string AccessToken { get; init; }

	/// <summary>Token type for the <c>Authorization</c> header; v1 is always <c>"Bearer"</c>.</summary>
	public required string TokenType { get; init; }

	/// <summary>Access-token lifetime in seconds, taken from the tenant's settings.</summary>
	public required int ExpiresIn { get; init; }

	/// <summary>
	/// The refresh token. Read by the consuming Next.js <c>BFF</c> before forwarding
	/// the response to the browser, which then substitutes it with an
	/// <c>HttpOnly; Secure; SameSite=Strict</c> cookie.
	/// </summary>
	public required string RefreshToken { get; init; }

	/// <summary>Composing tenant identifier.</summary>
	public required TenantId TenantId { get; init; }

	/// <summary>Authenticated user identifier.</summary>
	public required UserId UserId { get; init; }

	/// <summary>
	/// Authenticated user's display name, denormalised onto the response so the
	/// consuming SDK can seed its auth context without a follow-up profile fetch.
	/// </summary>
	public required string DisplayName { get; init; }

	/// <summary>Renders only the identifiers and lifetime, never the tokens.</summary>
	public override string ToString() =>
		$"AccessResponse {{ TenantId = {Identifier.ToCanonicalString(TenantId)}, UserId = {Identifier.ToCanonicalString(UserId)}, ExpiresIn = {ExpiresIn} }}";
}
