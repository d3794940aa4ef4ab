using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Returned by the platform's current-user endpoint. The subject is an
/// operator: the platform runs only platform users.
/// </summary>
/// <remarks>
/// <see cref="TenantId"/> carries the contextual tenant (propagated via
/// <c>X-Tenant-Id</c>) and is used to populate the response when the caller
/// has multiple memberships and wants to confirm which one is active.
/// </remarks>
public sealed record CurrentUserResponse
{
	/// <summary>The authenticated operator's identifier.</summary>
	public required UserId UserId { get; init; }

	/// <summary>The operator's display name.</summary>
	public string? DisplayName { get; init; }

	/// <summary>The operator's email address.</summary>
	public string? Email { get; init; }

	/// <summary>The contextual tenant, when one accompanies the session.</summary>
	public TenantId? TenantId { get; init; }

	/// <summary>The session the operator is currently signed into.</summary>
	public SessionId? SessionId { get; init; }

	/// <summary>
	/// Whether the operator's email address has been confirmed. EmailsLink is
	/// already confirmed, so a token of that provenance only ever names
	/// <see langword="true"/> here.
	/// </summary>
	public bool EmailVerified { get; init; }

	/// <summary>When the email address was confirmed, or <see langword="null"/> while unverified.</summary>
	public DateTimeOffset? EmailVerifiedOn { get; init; }

	/// <summary>The canonical names of the operator's direct grants. The platform has no tenant.</summary>
	public IReadOnlyList<string> Access { get; init; } = [];

	/// <summary>Renders only the operator's identifier.</summary>
	public override string ToString() =>
		$"CurrentUserResponse {{ UserId = {Identifier.ToCanonicalString(UserId)} }}";
}
