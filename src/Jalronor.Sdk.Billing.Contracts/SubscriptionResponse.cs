using System.Text.Json.Serialization;

namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>
/// The view-shaped subscription state — what <c>{product}.store</c> or Jalronor.Admin renders. Mirrors the
/// service's <c>SubscriptionResponse</c>.
/// </summary>
public sealed record SubscriptionResponse
{
    /// <summary>The product — <c>"store"</c> or <c>"admin"</c>.</summary>
    public required string Product { get; init; }

    public required string PlanId { get; init; }
    public string? Status { get; init; }
    public DateTimeOffset? CurrentPeriodStart { get; init; }
    public DateTimeOffset? CurrentPeriodEnd { get; init; }
    public DateTimeOffset? TrialEndsOn { get; init; }

    /// <summary>Seats (a product purchased once for N seats).</summary>
    public int Quantity { get; init; }

    public bool EndsAtPeriodEnd { get; init; }
    /// <summary>
    /// A whole number of cents, read together with Currency and Period.
    /// </summary>
    public long? UnitAmountInCents { get; init; }
    public string? Currency { get; init; }
    public string? Period { get; init; }

    /// <summary>A plan change queued for the next period — the optimistic UI's "changes at renewal".</summary>
    public string? ScheduledPlanId { get; init; }

    /// <summary>
    /// The log text names only Product, PlanId and Status. Seats, prices, dates and the scheduled
    /// plan stay out of it, and a null Status prints as nothing.
    /// </summary>
    public override string ToString() =>
        $"{nameof(SubscriptionResponse)} {{ {nameof(Product)} = {Product}, {nameof(PlanId)} = {PlanId}, {nameof(Status)} = {Status} }}";
}
