/*
 * Three immutable response records: one price amount, a list of price entries stamped with when
 * they were read, and a list of plans on sale.
 */
namespace Jalronor.Sdk.Billing.Contracts;

public sealed record PlanPriceResponse
{
    public required long AmountInCents { get; init; }

    public required string Currency { get; init; }

    public required string Period { get; init; }

    /// <summary>
    /// Amount stays in cents, so 1999 with currency EUR and period P prints as "1999 EUR P".
    /// </summary>
    public override string ToString()
        => $"{this.AmountInCents} {this.Currency} {this.Period}";
}

public sealed record PlanPricesResponse
{
    public IReadOnlyList<PlanPriceEntryResponse> Prices { get; init; } = [];

    public required DateTimeOffset ReadOn { get; init; }

    /// <summary>
    /// ReadOn is printed in the round-trip "O" format, next to the entry count.
    /// </summary>
    public override string ToString()
        => $"{nameof(PlanPricesResponse)} {{ {nameof(this.Prices)} = {this.Prices.Count}, {nameof(this.ReadOn)} = {this.ReadOn:O} }}";
}

public sealed record PlansOnSaleResponse
{
    public IReadOnlyList<PlanOnSaleResponse> Plans { get; init; } = [];

    public override string ToString()
        => $"{nameof(PlansOnSaleResponse)} {{ {nameof(this.Plans)} = {this.Plans.Count} }}";
}
