namespace Jalronor.Sdk.Security.Tenants;

using Jalronor.Sdk.Domain.Identifiers;

/// <summary>
/// The tenant a piece of work was proven to be about.
/// </summary>
/// <remarks>
/// <para>
/// Resolving which tenant a request concerns is the consumer's business, not this layer's.
/// </para>
/// </remarks>
public interface ITenantContext
{
    /// <summary>
    /// Gets the request's tenant.
    /// </summary>
    /// <remarks>
    /// Null where none was proven — work about an organisation but not one of its tenants, which is
    /// what <see cref="HasTenant"/> says.
    /// </remarks>
    TenantId? TenantId { get; }

    /// <summary>
    /// Gets a value indicating whether work is being done about a tenant of its organisation rather
    /// than about the organisation itself.
    /// </summary>
    bool HasTenant { get; }
}
