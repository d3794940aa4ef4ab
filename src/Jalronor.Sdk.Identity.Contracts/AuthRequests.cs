using System;
using System.Collections.Generic;
using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Create a found-a-production-organization application.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Platform)]
public sealed record FoundRequest
{
    /// <summary>The new tenant's display name.</summary>
    public required string Name { get; init; }

    /// <summary>The seed administrator's e-mail address.</summary>
    public required string Email { get; init; }

    /// <summary>The seed administrator's password.</summary>
    public required string Password { get; init; }
}

/// <summary>
/// Issue an e-mail-and-password session.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Platform)]
public sealed record PasswordSignInRequest
{
    /// <summary>The tenant the sign-in is asserting — the subdomain's tenant.</summary>
    public required string TenantId { get; init; }

    /// <summary>The e-mail address.</summary>
    public required string Email { get; init; }

    /// <summary>The plaintext password — compared against the stored digest only.</summary>
    public required string Password { get; init; }
}

/// <summary>
/// Issue a session from an already-resolved identity.
/// </summary>
/// <remarks>
/// Internal — the admin host's invitation-accept flow. Creating the person under an
/// invitation's credentials is one atomic machinery operation, then a session is issued
/// for the same person. Not a public verb.
/// </remarks>
[ContractRoute(Ownership = OwnershipClass.Platform, Exposure = OperationExposure.Internal)]
public sealed record IssueSessionRequest
{
    /// <summary>The resolved person.</summary>
    public required UserId UserId { get; init; }

    /// <summary>The tenant the session is scoped to.</summary>
    public required TenantId TenantId { get; init; }
}

/// <summary>
/// Confirm a credential's transit and open its session.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Platform)]
public sealed record ConfirmCredentialRequest
{
    /// <summary>The single-use credential created at issue.</summary>
    public required string Credential { get; init; }

    /// <summary>The tenant asserting the accept — the subdomain's tenant.</summary>
    public required string TenantId { get; init; }
}

/// <summary>
/// End a session by its natural token.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Platform)]
public sealed record SignOutRequest
{
    /// <summary>The session's one-time plaintext token.</summary>
    public required string SessionToken { get; init; }
}

/// <summary>
/// Issue an external-identity transit for the primary headed to the IdP.
/// </summary>
public sealed record StartExternalRequest
{
    /// <summary>The URL to return to once the external sign-in completes.</summary>
    public string? ReturnUrl { get; init; }
}

/// <summary>
/// Complete the external dance — the IdP's callback, reserved to the primary.
/// </summary>
[ContractRoute(Ownership = OwnershipClass.Platform, Exposure = OperationExposure.Platform)]
public sealed record CompleteExternalRequest
{
    /// <summary>The transit URL path segment.</summary>
    public required string Transit { get; init; }

    /// <summary>The stage segment — challenge, callback, link, or register.</summary>
    public required string Stage { get; init; }

    /// <summary>The primary's relative callback URI, for the expected callback endpoint binding.</summary>
    public required Uri PrimaryCallback { get; init; }

    /// <summary>The query-string parameter map — carries proof, carrier, and (on link) credential/link-proof.</summary>
    public required IReadOnlyDictionary<string, string> Query { get; init; }

    /// <summary>The HTTP method the callback arrived with — the callback stage requires GET.</summary>
    public required string Method { get; init; }
}
