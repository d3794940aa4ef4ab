/*
 * Immutable record grouping the price entries of one plan for one currency and period.
 */
namespace Jalronor.Sdk.Billing.Contracts;

public sealed record PlanPriceHistoryResponse
{
    public required string PlanId { get; init; }

    public required string Currency { get; init; }

    public required string Period { get; init; }

    /// <summary>
    /// Starts as an empty list, so Count in ToString has a list to read when Prices is left unset.
    /// </summary>
    public IReadOnlyList<PlanPriceEntryResponse> Prices { get; init; } = [];

    /// <summary>
    /// Prints only the number of entries, not the entries themselves.
    /// </summary>
    public override string ToString()
        => $"{nameof(PlanPriceHistoryResponse)} {{ {nameof(this.PlanId)} = {this.PlanId}, {nameof(this.Currency)} = {this.Currency}, {nameof(this.Period)} = {this.Period}, {nameof(this.Prices)} = {this.Prices.Count} }}";
}
