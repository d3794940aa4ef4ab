namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Who owns the data an operation touches.
/// </summary>
public enum OwnershipClass
{
    /// <summary>The platform, across tenants.</summary>
    Platform,

    /// <summary>One tenant, the one the request is scoped to.</summary>
    Tenant,
}
