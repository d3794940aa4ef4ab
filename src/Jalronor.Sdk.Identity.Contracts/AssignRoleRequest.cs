namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Replaces the role assignments of a user within the current tenant.
/// </summary>
/// <remarks>
/// This is a full declaration of the user's roles, not an increment. Granting
/// an overlapping role is idempotent, and revoking a role that is not held does
/// not fault, so sending the user's complete intended role set is always safe to repeat.
/// </remarks>
public sealed record AssignRoleRequest
{
	/// <summary>
	/// The developer-declared identifiers of the roles the user should hold.
	/// Every role must be declared in the platform role catalogue, and every
	/// platform-scoped role must already have its platform assignment in place.
	/// </summary>
	public IReadOnlyList<string> RoleIds { get; init; }

	/// <summary>Renders the role identifiers as a comma-separated list.</summary>
	public override string ToString() =>
		$"AssignRoleRequest {{ RoleIds = {string.Join(", ", RoleIds ?? Array.Empty<string>())} }}";
}
