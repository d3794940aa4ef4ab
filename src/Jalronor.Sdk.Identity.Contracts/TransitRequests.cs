using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Toggle an IdP mapping without removing it.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Tenant, Exposure = OperationExposure.Internal)]
public sealed record SetIdPMappingEnabledRequest
{
    /// <summary>The host Issuer of the IdP to toggle.</summary>
    public required string Issuer { get; init; }

    /// <summary>True to enable, false to disable.</summary>
    public required bool Enabled { get; init; }
}

/// <summary>
/// Issue a password-reset exchange for a subject.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Tenant)]
public sealed record IssueResetRequest
{
    /// <summary>The subject the reset is issued for (resolved from the account email).</summary>
    public required SubjectId Subject { get; init; }
}

/// <summary>
/// Consume a password reset — confirm the transit, supersede the old password.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Tenant)]
public sealed record ConfirmResetRequest
{
    /// <summary>The single-use credential minted at issuance.</summary>
    public required string Credential { get; init; }

    /// <summary>The new password.</summary>
    public required string NewPassword { get; init; }

    /// <summary>Returns a representation with the secret values masked.</summary>
    public override string ToString() => $"{nameof(ConfirmResetRequest)} {{ {nameof(Credential)} = {SecretMask.Value}, {nameof(NewPassword)} = {SecretMask.Value} }}";
}
