namespace Jalronor.Sdk.Entitlements.Contracts;

/// <summary>
/// Where the entitlements service is routed, in one place so the client and the server cannot drift
/// apart.
/// </summary>
public static class EntitlementRoutes
{
    /// <summary>
    /// Everything the service publishes starts here.
    /// </summary>
    public const string Prefix = "/entitlements";
    /// <summary>
    /// Where a tenant's entitlements are served from, appended after <see cref="Prefix"/>.
    /// </summary>
    public const string TenantSegment = "/tenant";
    /// <summary>
    /// The catalog is the whole of what exists, without saying anything about a tenant.
    /// </summary>
    public const string CatalogSegment = "/catalog";
    /// <summary>
    /// The single plan a tenant has.
    /// </summary>
    public const string PlanSegment = "/plan";
    /// <summary>
    /// The features, appended after <see cref="Prefix"/>.
    /// </summary>
    public const string FeaturesSegment = "/features";
    /// <summary>
    /// One feature, appended after <see cref="Prefix"/>.
    /// </summary>
    public const string FeatureSegment = "/features/{id}";

    /// <summary>
    /// The whole catalog of products, plans, features, roles and permissions.
    /// </summary>
    public const string Catalog = Prefix + CatalogSegment;
    /// <summary>
    /// Where a tenant's entitlements are served from.
    /// </summary>
    public const string Tenant = Prefix + TenantSegment;

    /// <summary>
    /// The current tenant's plan.
    /// </summary>
    public const string Plan = Prefix + PlanSegment;
    /// <summary>
    /// The features.
    /// </summary>
    public const string Features = Prefix + FeaturesSegment;
    /// <summary>
    /// One feature, with <c>{id}</c> where the id goes.
    /// </summary>
    public const string Feature = Prefix + FeatureSegment;

    /// <summary>
    /// The id in place, escaped so a slash cannot end the segment early.
    /// </summary>
    public static string FeatureOf(string featureId)
    {
        ArgumentNullException.ThrowIfNull(featureId);
        // A blank id would leave a route ending in /features/ with no segment to name a feature.
        ArgumentException.ThrowIfNullOrWhiteSpace(featureId);

        // This is Feature with the id in place of {id}. Escaping leaves the dots of
        // notes.read_plan as they are but turns a slash into %2F, so the id stays one segment.
        return Prefix + FeaturesSegment + '/' + Uri.EscapeDataString(featureId);
    }
}
