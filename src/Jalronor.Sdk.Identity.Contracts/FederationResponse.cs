using System.Diagnostics.CodeAnalysis;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Public Federation setup.
/// </summary>
/// <param name="Issuer">Issuer URL, issuer configuration endpoint, or discovery endpoint.</param>
/// <param name="ClientId">OpenID Connect client identifier.</param>
/// <param name="ClientSecretHint">Masked display value; present only when a secret is configured.</param>
/// <param name="Scopes">Ordered OpenID Connect scopes.</param>
/// <param name="Enabled">Whether first-party login can use the Federation.</param>
/// <param name="Provisioning">`None`, `Pending`, or `Automatic`.</param>
/// <param name="DefaultRoleId">Role granted when none is supplied by the issuer.</param>
/// <param name="RoleClaim">ID-token claim listing audited Administrator promotion roles.</param>
/// <param name="CreatedOn">When the Starter object was created.</param>
/// <param name="UpdatedOn">When the Federation setup was updated.</param>
public sealed record FederationResponse
{
    /// <summary>
    /// Issuer URL, issuer configuration endpoint, or discovery endpoint.
    /// </summary>
    public required string Issuer { get; init; }

    /// <summary>
    /// OpenID Connect client identifier.
    /// </summary>
    public required string ClientId { get; init; }

    /// <summary>
    /// Masked display value, such as `••••1234`; present only when a secret is configured.
    /// </summary>
    public string? ClientSecretHint { get; init; }

    /// <summary>
    /// Ordered OpenID Connect scopes.
    /// </summary>
    public required IReadOnlyList<string> Scopes { get; init; }

    /// <summary>
    /// Whether first-party login can use the Federation.
    /// </summary>
    public required bool Enabled { get; init; }

    /// <summary>
    /// `None`, `Pending`, or `Automatic`.
    /// </summary>
    public required string Provisioning { get; init; }

    /// <summary>
    /// Role granted when none is supplied by the issuer.
    /// </summary>
    public string? DefaultRoleId { get; init; }

    /// <summary>
    /// ID-token claim listing audited Administrator promotion roles.
    /// </summary>
    public string? RoleClaim { get; init; }

    /// <summary>
    /// When the Starter object was created.
    /// </summary>
    public required DateTimeOffset CreatedOn { get; init; }

    /// <summary>
    /// When the Federation setup was updated.
    /// </summary>
    public required DateTimeOffset UpdatedOn { get; init; }
}
