using System.Diagnostics.CodeAnalysis;

namespace Jalronor.Sdk.Entitlements.Contracts;

/// <summary>
/// A feature the current tenant has, and on what basis.
/// </summary>
public sealed record EntitledFeatureResponse
{
    /// <summary>
    /// Inside the plan.
    /// </summary>
    public const string OfThePlan = "plan";

    /// <summary>
    /// Granted on top of the plan.
    /// </summary>
    public const string GrantedApart = "grant";

    /// <summary>
    /// The feature, <c>product.feature</c>.
    /// </summary>
    public required string Id { get; init; }

    /// <summary>
    /// Where the feature comes from. <see cref="OfThePlan"/> or <see cref="GrantedApart"/>.
    /// </summary>
    public required string Source { get; init; }

    /// <inheritdoc />
    public override string ToString() => Id + " (" + Source + ')';
}
