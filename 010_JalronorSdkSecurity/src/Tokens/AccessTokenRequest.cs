namespace Jalronor.Sdk.Security.Tokens;

using Jalronor.Sdk.Domain.Identifiers;

/// <summary>
/// What a bearer token is to carry: whom it is for, which tenant, and for how long.
/// </summary>
public sealed record AccessTokenRequest
{
    /// <summary>
    /// Gets the person the token is for.
    /// </summary>
    public required UserId UserId { get; init; }

    /// <summary>
    /// Gets the tenant the token is scoped to, or null for none.
    /// </summary>
    public TenantId? TenantId { get; init; }

    /// <summary>
    /// Gets how long the token is accepted.
    /// </summary>
    public required TimeSpan Lifetime { get; init; }
}
