using System;
using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// An invitation as returned to the administering API.
/// </summary>
public sealed record InvitationResponse
{
    /// <summary>The invitation id.</summary>
    public required InvitationId InvitationId { get; init; }

    /// <summary>The invited subject.</summary>
    public required SubjectId Subject { get; init; }

    /// <summary>The invited e-mail address.</summary>
    public required string Email { get; init; }

    /// <summary>The role, if any.</summary>
    public RoleId? RoleId { get; init; }

    /// <summary>open, expired, revoked, or accepted.</summary>
    public required string State { get; init; }

    /// <summary>When the invitation was issued.</summary>
    public required DateTimeOffset IssuedOn { get; init; }

    /// <summary>When the invitation lapses.</summary>
    public required DateTimeOffset ExpiresOn { get; init; }
}

/// <summary>
/// The single-use credential minted for an open invitation.
/// </summary>
public sealed record InvitationCredentialResponse
{
    /// <summary>The plaintext the invitee transits to the authority.</summary>
    public required string Credential { get; init; }

    /// <summary>When it can no longer be accepted.</summary>
    public required DateTimeOffset ExpiresOn { get; init; }
}
