using System.Diagnostics.CodeAnalysis;

namespace Jalronor.Sdk.Entitlements.Contracts;

/// <summary>
/// A bundle of features a tenant can be assigned.
/// </summary>
public sealed record PlanResponse
{
    /// <inheritdoc cref="Features"/>
    public PlanResponse()
    {
        // The constructor sets no required member, so every initializer still has to give Id,
        // Product and Description. Features stays empty unless the initializer replaces it.
        Features = Array.Empty<string>();
    }

    /// <summary>
    /// The plan, <c>product.plan</c>.
    /// </summary>
    public required string Id { get; init; }

    /// <summary>
    /// Which product the plan belongs to, as the bare key and not the dotted id.
    /// </summary>
    public required string Product { get; init; }

    /// <summary>
    /// What the plan is called when it is offered.
    /// </summary>
    public required string Description { get; init; }

    /// <summary>
    /// The feature ids included with the plan.
    /// </summary>
    public IReadOnlyList<string> Features { get; init; }

    /// <inheritdoc />
    public override string ToString() => $"{nameof(PlanResponse)} {{ {nameof(Id)} = {Id} }}";
}
