namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>
/// PUT /v1/plans/{id} — append a price row: the price names its own <see cref="Environment">env</see>, and
/// <see cref="EffectiveFrom"/> may be future (the write path's scheduled-price primitive).
/// </summary>
public sealed record WritePlanPriceRequest
{
    public long? AmountInCents { get; init; }
    public string? Currency { get; init; }
    public string? Period { get; init; }
    public string? Environment { get; init; }
    public DateTimeOffset? EffectiveFrom { get; init; }

    /// <summary>
    /// Environment stays out of the log text. EffectiveFrom uses the round-trip "O" format, and a
    /// null date prints as nothing.
    /// </summary>
    public override string ToString() =>
        $"{nameof(WritePlanPriceRequest)} {{ {nameof(AmountInCents)} = {AmountInCents}, {nameof(Currency)} = {Currency}, {nameof(Period)} = {Period}, {nameof(EffectiveFrom)} = {EffectiveFrom:O} }}";
}
