using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Create an invitation.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Tenant)]
public sealed record IssueInvitationRequest
{
    /// <summary>The invited subject's e-mail address.</summary>
    public required string Email { get; init; }

    /// <summary>The role the subject will be attached to on accept, if any.</summary>
    public RoleId? RoleId { get; init; }
}

/// <summary>
/// Mint the confirmation credential finishing an open invitation.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Tenant)]
public sealed record IssueInvitationCredentialRequest
{
    /// <summary>The tenant whose invitation.</summary>
    public required TenantId TenantId { get; init; }

    /// <summary>The invitation id.</summary>
    public required InvitationId InvitationId { get; init; }
}

/// <summary>
/// Accept an invitation's credential, creating the person.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Tenant)]
public sealed record AcceptInvitationRequest
{
    /// <summary>The single-use credential minted for this invitation.</summary>
    public required string Credential { get; init; }

    /// <summary>The password the new person signs in with.</summary>
    public required string Password { get; init; }

    /// <summary>The display name, if any.</summary>
    public string? DisplayName { get; init; }
}

/// <summary>
/// Accept an external identity with a password.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Tenant)]
public sealed record AcceptExternalRequest
{
    /// <summary>The credential minted for the external authentication.</summary>
    public required string Credential { get; init; }

    /// <summary>The password the new person signs in with.</summary>
    public required string Password { get; init; }

    /// <summary>The display name, if any.</summary>
    public string? DisplayName { get; init; }
}

/// <summary>
/// Create a person from a resolved external identity, carrying no password.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Tenant)]
public sealed record CreateExternalPersonRequest
{
    /// <summary>The resolved external subject the new person is minted for.</summary>
    public required ExternalSubject Subject { get; init; }

    /// <summary>The new person's email.</summary>
    public required string Email { get; init; }

    /// <summary>The new person's display name, if any.</summary>
    public string? DisplayName { get; init; }
}

/// <summary>
/// Link a resolved external identity to an existing local account.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Tenant)]
public sealed record LinkExternalRequest
{
    /// <summary>The resolved external subject the account links to.</summary>
    public required ExternalSubject Subject { get; init; }

    /// <summary>The existing local account's email.</summary>
    public required string Email { get; init; }
}

/// <summary>
/// Revoke an open invitation.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Tenant)]
public sealed record RevokeInvitationRequest
{
    /// <summary>The invitation id.</summary>
    public required InvitationId Id { get; init; }
}
