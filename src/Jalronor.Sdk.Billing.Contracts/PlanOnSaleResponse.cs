using System.Text.Json.Serialization;

namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>
/// A plan offered to the caller, with its <see cref="Prices"/>.
/// </summary>
public sealed record PlanOnSaleResponse
{
	public required string Id { get; init; }

	public required string Product { get; init; }

	public required string Description { get; init; }

	/// <summary>Seat cap to show beneath the plan, if there is one to quote.</summary>
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public int? SeatCeiling { get; init; }

	/// <summary>
	/// Starts empty, so a plan whose payload omits prices has none rather than null.
	/// </summary>
	public IReadOnlyList<PlanPriceResponse> Prices { get; init; } = [];

	public override string ToString() => Id;
}
