/*
 * Carries the plan ID plus optional currency, period and seat quantity for a subscribe call; the
 * string form shows only plan and period.
 */
namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>POST /v1/subscribe — start a subscription (a scheduling-grade activation).</summary>
public sealed record SubscribeRequest
{
    /// <summary>
    /// Marked required, so any object initializer that leaves it out fails to compile.
    /// </summary>
    public required string PlanId { get; init; }
    public string? Currency { get; init; }
    public string? Period { get; init; }
    public int? Quantity { get; init; }

    public override string ToString() =>
        $"{nameof(SubscribeRequest)} {{ {nameof(PlanId)} = {PlanId}, {nameof(Period)} = {Period} }}";
}
