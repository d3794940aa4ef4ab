/*
 * Immutable record listing plans together with the default and current plan ids and one currency.
 */
namespace Jalronor.Sdk.Billing.Contracts;

public sealed record PlansResponse
{
    public IReadOnlyList<PlanResponse> Plans { get; init; } = [];

    public required string DefaultPlanId { get; init; }

    public required string CurrentPlanId { get; init; }

    public required string Currency { get; init; }

    /// <summary>
    /// Prints the plan count rather than the plans.
    /// </summary>
    public override string ToString()
        => $"{nameof(PlansResponse)} {{ {nameof(this.Plans)} = {this.Plans.Count}, {nameof(this.Currency)} = {this.Currency} }}";
}
