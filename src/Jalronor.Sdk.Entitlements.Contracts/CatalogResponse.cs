namespace Jalronor.Sdk.Entitlements.Contracts;

/// <summary>
/// Everything a tenant can pick a plan from.
/// </summary>
public sealed record CatalogResponse
{
    /// <summary>
    /// The catalog travels with the binaries. Nothing can edit it at run time.
    /// </summary>
    public const string Memory = "memory";

    /// <summary>
    /// The catalog is served by the <c>Entitlements</c> service over HTTP.
    /// </summary>
    public const string Published = "published";

    /// <inheritdoc cref="Source"/>
    public CatalogResponse()
    {
        // Every list starts empty, so a catalog built without some of them still reports a count
        // of zero in ToString instead of failing on null. An object initializer runs after this
        // body and can replace any of them.
        Products = Array.Empty<ProductResponse>();
        Plans = Array.Empty<PlanResponse>();
        Features = Array.Empty<FeatureResponse>();
        Roles = Array.Empty<RoleResponse>();
        Permissions = Array.Empty<PermissionResponse>();
        // A catalog counts as in-memory unless its builder says otherwise. PublishedOn is left
        // null here, which fits a catalog that was never published.
        Source = Memory;
    }

    /// <summary>
    /// Every plan has to belong to one of these.
    /// </summary>
    public IReadOnlyList<ProductResponse> Products { get; init; }

    /// <summary>
    /// The plans a tenant can be assigned.
    /// </summary>
    public IReadOnlyList<PlanResponse> Plans { get; init; }

    /// <summary>
    /// Every feature that exists, for grants that sit outside a plan.
    /// </summary>
    public IReadOnlyList<FeatureResponse> Features { get; init; }

    /// <summary>
    /// Grouping for people, not part of the tenant's entitlements.
    /// </summary>
    public IReadOnlyList<RoleResponse> Roles { get; init; }

    /// <summary>
    /// The actions a person can be allowed to take.
    /// </summary>
    public IReadOnlyList<PermissionResponse> Permissions { get; init; }

    /// <summary>
    /// The role that manages plans and grants for a tenant.
    /// </summary>
    public string? OwnerRole { get; init; }

    /// <summary>
    /// Where the catalog came from. <see cref="Memory"/> or <see cref="Published"/>.
    /// </summary>
    public string Source { get; init; }

    /// <summary>
    /// Present only when <see cref="Source"/> is <see cref="Published"/>. A catalog that was never
    /// published has nothing to say about when it was.
    /// </summary>
    public DateTimeOffset? PublishedOn { get; init; }

    /// <inheritdoc />
    public override string ToString()
        => $"{nameof(CatalogResponse)} {{ {nameof(Products)} = {Products.Count}, {nameof(Plans)} = {Plans.Count}, {nameof(Features)} = {Features.Count}, {nameof(Roles)} = {Roles.Count}, {nameof(Permissions)} = {Permissions.Count} }}";
}
