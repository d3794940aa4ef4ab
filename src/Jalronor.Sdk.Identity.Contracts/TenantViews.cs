using System;
using System.Collections.Generic;
using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// The URL path segments of the tenant catalogue.
/// </summary>
public static class TenantRoutes
{
    /// <summary>The catalogue prefix.</summary>
    public const string Prefix = "/tenants";

    /// <summary>A tenants collection page segment.</summary>
    public const string TenantsSegment = "";

    /// <summary>A tenant segment by id.</summary>
    public const string TenantSegment = "/{id}";

    /// <summary>The full tenants collection path.</summary>
    public const string Tenants = Prefix + TenantsSegment;

    /// <summary>The full tenant path by id.</summary>
    public const string Tenant = Prefix + TenantSegment;
}

/// <summary>
/// One page of the tenant catalogue.
/// </summary>
public sealed record TenantsResponse
{
    /// <summary>The tenants on this page.</summary>
    public IReadOnlyList<TenantResponse> Tenants { get; init; } = [];

    /// <summary>The page number.</summary>
    public required int Page { get; init; }

    /// <summary>The page size.</summary>
    public required int Size { get; init; }

    /// <summary>The total number of tenants.</summary>
    public required int Total { get; init; }

    /// <inheritdoc />
    public override string ToString() => $"{nameof(TenantsResponse)} {{ {nameof(Page)} = {Page}, {nameof(Tenants)} = {Tenants.Count}, {nameof(Total)} = {Total} }}";
}

/// <summary>
/// One tenant from the catalogue.
/// </summary>
public sealed record TenantResponse
{
    /// <summary>The tenant's identity.</summary>
    public required TenantId TenantId { get; init; }

    /// <summary>The display name.</summary>
    public required string Name { get; init; }

    /// <summary>The person who founded the tenant.</summary>
    public required UserId FoundedBy { get; init; }

    /// <summary>The founder's e-mail, if known.</summary>
    public string? FounderEmail { get; init; }

    /// <summary>When the tenant was founded.</summary>
    public required DateTimeOffset FoundedOn { get; init; }

    /// <inheritdoc />
    public override string ToString() => $"{nameof(TenantResponse)} {{ {nameof(TenantId)} = {Identifier.ToCanonicalString(TenantId)} }}";
}
