/*
 * Immutable record describing one plan: its id, product, description, features and prices, flags
 * for default and current, and an optional seat ceiling.
 */
using System.Text.Json.Serialization;

namespace Jalronor.Sdk.Billing.Contracts;

public sealed record PlanResponse
{
    public required string Id { get; init; }

    public required string Product { get; init; }

    public required string Description { get; init; }

    public IReadOnlyList<string> Features { get; init; } = [];

    public IReadOnlyList<PlanPriceResponse> Prices { get; init; } = [];

    public required bool IsDefault { get; init; }

    public required bool IsCurrent { get; init; }

    /// <summary>
    /// A null SeatCeiling is left out of the serialized JSON rather than written as null.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? SeatCeiling { get; init; }

    public override string ToString()
        => this.Id;
}
