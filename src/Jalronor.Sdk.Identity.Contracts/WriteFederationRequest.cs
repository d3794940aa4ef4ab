using System.Collections.Generic;
using System.Text;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Configure a tenant's federation destination.
/// </summary>
public sealed record WriteFederationRequest
{
    /// <summary>The primary's authority — the issuer its tokens identify.</summary>
    public string Issuer { get; init; }

    /// <summary>Client id the tenant's pool is registered under on the primary.</summary>
    public string ClientId { get; init; }

    /// <summary>The client secret registered at the primary.</summary>
    public string ClientSecret { get; init; }

    /// <summary>Requested scopes.</summary>
    public IReadOnlyList<string> Scopes { get; init; } = [];

    /// <summary>Gets a value indicating whether federation is enabled.</summary>
    public bool Enabled { get; init; } = true;

    /// <summary>The provisioning mode applied to unknown external identities.</summary>
    public string Provisioning { get; init; }

    /// <summary>The role a provisioned person starts with, or null for none.</summary>
    public string? DefaultRoleId { get; init; }

    /// <summary>The ID-token claim holding the role identifiers, or null to skip role reconciliation.</summary>
    public string RoleClaim { get; init; }

    /// <summary>
    /// A sealed record's generated ToString calls this private PrintMembers instead of generating
    /// its own, so every member listed here is exactly what text renderings show.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append(nameof(Issuer)).Append(" = ").Append(Issuer);
        builder.Append(", ").Append(nameof(ClientId)).Append(" = ").Append(ClientId);
        // The client secret always renders as the mask, never its value; any new secret member
        // needs the same treatment.
        builder.Append(", ").Append(nameof(ClientSecret)).Append(" = ").Append(SecretMask.Value);
        builder.Append(", ").Append(nameof(Scopes)).Append(" = ").Append(Scopes);
        builder.Append(", ").Append(nameof(Enabled)).Append(" = ").Append(Enabled);
        builder.Append(", ").Append(nameof(Provisioning)).Append(" = ").Append(Provisioning);
        builder.Append(", ").Append(nameof(DefaultRoleId)).Append(" = ").Append(DefaultRoleId);
        builder.Append(", ").Append(nameof(RoleClaim)).Append(" = ").Append(RoleClaim);
        // Returning true tells the generated ToString that members were written, so it adds the
        // space before the closing brace.
        return true;
    }
}
