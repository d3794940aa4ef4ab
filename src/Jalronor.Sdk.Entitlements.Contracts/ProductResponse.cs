using System.Diagnostics.CodeAnalysis;

namespace Jalronor.Sdk.Entitlements.Contracts;

/// <summary>
/// A product as the catalog sees it; everything else is scoped to one.
/// </summary>
public sealed record ProductResponse
{
    /// <summary>
    /// The product's key, and the first half of every dotted id under it.
    /// </summary>
    public required string Id { get; init; }

    /// <summary>
    /// The plan the product defaults to, if it has one.
    /// </summary>
    public string? DefaultPlan { get; init; }

    /// <inheritdoc />
    public override string ToString() => $"{nameof(ProductResponse)} {{ {nameof(Id)} = {Id} }}";
}
