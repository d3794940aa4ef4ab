/*
 * Immutable record for one plan price entry: an amount in cents for a currency, period and
 * environment, effective from a given time, possibly withdrawn, with who wrote it and when.
 */
namespace Jalronor.Sdk.Billing.Contracts;

public sealed record PlanPriceEntryResponse
{
    public required string PlanId { get; init; }

    public required long AmountInCents { get; init; }

    public required string Currency { get; init; }

    public required string Period { get; init; }

    public required string Environment { get; init; }

    public required DateTimeOffset EffectiveFrom { get; init; }

    public required bool IsWithdrawn { get; init; }

    public required DateTimeOffset WrittenOn { get; init; }

    public required string WrittenBy { get; init; }

    /// <summary>
    /// Withdrawn entries leave the amount out of the text, and EffectiveFrom is printed in the
    /// round-trip "O" format.
    /// </summary>
    public override string ToString()
        => this.IsWithdrawn
            ? $"{this.PlanId} withdrawn in {this.Currency} {this.Period} from {this.EffectiveFrom:O}"
            : $"{this.PlanId} {this.AmountInCents} {this.Currency} {this.Period} from {this.EffectiveFrom:O}";
}
