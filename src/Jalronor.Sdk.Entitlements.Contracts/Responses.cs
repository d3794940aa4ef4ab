using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalronor.Sdk.Entitlements.Contracts;

/// <summary>Wire shape #37 — <c>GET /access/v1/entitlements</c>.</summary>
public sealed record TenantEntitlementResponse
{
    /// <summary>
    /// Every per-product plan row the tenant has.
    /// </summary>
    public IReadOnlyList<TenantPlanResponse> Plans { get; init; } = Array.Empty<TenantPlanResponse>();

    /// <summary>
    /// The feature set for the tenant's plans.
    /// </summary>
    public IReadOnlyList<EntitledFeatureResponse> Features { get; init; } = Array.Empty<EntitledFeatureResponse>();

    /// <summary>The tenant's current plan row for <paramref name="product"/>, or <see langword="null"/>.</summary>
    public TenantPlanResponse? PlanOf(string product)
    {
        // A null product throws here rather than returning null. Without this check, a null
        // argument would read the same as a product the tenant simply has no plan for.
        ArgumentNullException.ThrowIfNull(product);
        // Matching is by product alone, ordinal and case-sensitive, so "Docs" and "docs" are
        // different products. When several rows share a product, the first one in list order wins
        // and later rows are never returned. An empty Plans list, or no matching row, gives null,
        // so callers must treat null as "no plan for this product".
        return Plans.FirstOrDefault(plan => string.Equals(plan.Product, product, StringComparison.Ordinal));
    }

    /// <inheritdoc />
    public override string ToString() => $"{nameof(TenantEntitlementResponse)} {{ {nameof(Plans)} = {Plans.Count}, {nameof(Features)} = {Features.Count} }}";
}

/// <summary>Wire shape #38 — one per-product plan row.</summary>
public sealed record TenantPlanResponse
{
    /// <summary>The plan's product.</summary>
    public required string Product { get; init; }

    /// <summary>The plan's id.</summary>
    public string? PlanId { get; init; }

    /// <summary>The entitlement's validity-window start.</summary>
    public DateTimeOffset? StartsOn { get; init; }

    /// <summary>The entitlement's validity-window end.</summary>
    public DateTimeOffset? EndsOn { get; init; }

    /// <inheritdoc />
    public override string ToString() => $"{nameof(TenantPlanResponse)} {{ {nameof(Product)} = {Product}, {nameof(PlanId)} = {PlanId} }}";
}

/// <summary>Wire shape #30 — <c>GET /access/v1/roles</c>.</summary>
public sealed record RoleResponse
{
    /// <summary>The role's id.</summary>
    public required string Id { get; init; }

    /// <summary>A human-readable description of the role.</summary>
    public required string Description { get; init; }

    /// <summary>The role's grants.</summary>
    public IReadOnlyList<RoleAccessResponse> Access { get; init; } = Array.Empty<RoleAccessResponse>();

    /// <inheritdoc />
    public override string ToString() => $"{nameof(RoleResponse)} {{ {nameof(Id)} = {Id} }}";
}

/// <summary>A grant nested under role responses.</summary>
public sealed record RoleAccessResponse
{
    /// <summary>The permission code the grant covers.</summary>
    public required string Permission { get; init; }

    /// <summary>The grant's level.</summary>
    public required string Level { get; init; }

    /// <inheritdoc />
    public override string ToString() => Permission + ":" + Level;
}

/// <summary>Out-of-band constants for the entitlement surface.</summary>
public static class EntitlementProblems
{
    /// <summary>The Problem Details extension key naming the features a plan-evaluated 403 was about.</summary>
    public const string FeaturesExtension = "features";
}
