using System.Diagnostics.CodeAnalysis;

namespace Jalronor.Sdk.Entitlements.Contracts;

/// <summary>
/// A capability on its own, granted to a tenant apart from its plan.
/// </summary>
public sealed record FeatureResponse
{
    /// <summary>
    /// <c>product.feature</c>.
    /// </summary>
    public required string Id { get; init; }

    /// <summary>
    /// Which product the feature belongs to, as the bare key and not the dotted id.
    /// </summary>
    public required string Product { get; init; }

    /// <summary>
    /// What the feature unlocks.
    /// </summary>
    public required string Description { get; init; }

    /// <inheritdoc />
    public override string ToString() => $"{nameof(FeatureResponse)} {{ {nameof(Id)} = {Id} }}";
}
