namespace Jalronor.Sdk.Security.Authorization;

/// <summary>
/// The permissions the Jalronor products themselves define, and what it means for a permission to
/// be one of them.
/// </summary>
/// <remarks>
/// <para>
/// One vocabulary, deliberately: whatever the products define and whatever an organisation's
/// administrators invent are both names in the same space. A permission an administrator invents
/// must not shadow one a product means, so the complete list the products reserve is kept here,
/// where it is testable and where a host can answer the question without reproducing the names.
/// </para>
/// <para>
/// Every name is prefixed <c>jalronor.</c>, and the dots are the only structure there is.
/// </para>
/// </remarks>
public static class JalronorPermissions
{
    /// <summary>
    ///   The permission the administration API itself takes.
    /// </summary>
    public const string Apps = "jalronor.apps";

    /// <summary>
    ///   Reading the settings an application's tenants inherit.
    /// </summary>
    public const string Settings = "jalronor.settings";

    /// <summary>
    ///   Reading the settings any application of the organisation holds, not only the one bound.
    /// </summary>
    public const string SettingsOfAnyApp = "jalronor.settings.any";

    /// <summary>
    ///   Reading the tenants an application has, and their settings.
    /// </summary>
    public const string Tenants = "jalronor.tenants";

    /// <summary>
    ///   Working with the tenants of any application.
    /// </summary>
    public const string TenantsOfAnyApp = "jalronor.tenants.any";

    /// <summary>
    ///   Reading who is allowed into a tenant, and what they are allowed.
    /// </summary>
    public const string Members = "jalronor.members";

    /// <summary>
    ///   Working with the members of any application's tenants.
    /// </summary>
    public const string MembersOfAnyApp = "jalronor.members.any";

    /// <summary>
    ///   Attaching and detaching a federated person.
    /// </summary>
    public const string Federation = "jalronor.federation";

    /// <summary>
    ///   Federation, in any application.
    /// </summary>
    public const string FederationOfAnyApp = "jalronor.federation.any";

    /// <summary>
    ///   Reading an instance's plans and subscriptions.
    /// </summary>
    public const string Entitlements = "jalronor.entitlements";

    /// <summary>
    ///   Entitlements, in any application.
    /// </summary>
    public const string EntitlementsOfAnyApp = "jalronor.entitlements.any";

    /// <summary>
    ///   Asking for a checkout or a portal, ending a subscription, and reading the history.
    /// </summary>
    public const string Billing = "jalronor.billing";

    /// <summary>
    ///   Billing, in any application.
    /// </summary>
    public const string BillingOfAnyApp = "jalronor.billing.any";

    /// <summary>
    /// The complete list the products reserve, in the order they are read above.
    /// </summary>
    public static readonly IReadOnlyList<string> Reserved =
    [
        Apps,
        Settings,
        SettingsOfAnyApp,
        Tenants,
        TenantsOfAnyApp,
        Members,
        MembersOfAnyApp,
        Federation,
        FederationOfAnyApp,
        Entitlements,
        EntitlementsOfAnyApp,
        Billing,
        BillingOfAnyApp,
    ];

    /// <summary>
    /// Must stay declared after Reserved. Static fields initialize in text order, and placed above
    /// it, Reserved would still be null here and the type would fail to load. Built once, so a
    /// constant left out of Reserved is never reserved. The comparer is ordinal, so case or culture
    /// variants are different names.
    /// </summary>
    private static readonly IReadOnlySet<string> Names = Reserved.ToHashSet(StringComparer.Ordinal);

    /// <summary>
    /// Determines whether a permission is one of the products' own.
    /// </summary>
    /// <param name="permission">The permission to test.</param>
    /// <returns>true when the permission is one the products reserve.</returns>
    public static bool IsReserved(string permission)
    {
        // Null throws rather than answering false.
        ArgumentNullException.ThrowIfNull(permission);
        // Only exact names match, and the shared prefix reserves nothing: "jalronor.settings.any"
        // is reserved, but "jalronor.settings.all" and "JALRONOR.APPS" are not.
        return Names.Contains(permission);
    }
}
