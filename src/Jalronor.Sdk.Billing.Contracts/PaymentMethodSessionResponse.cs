using System.Text.Json.Serialization;

namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>
/// Where to take the caller to add a payment method: a <see cref="Url"/>, or
/// <see cref="Instructions"/>, with a <see cref="Reference"/>.
/// </summary>
public sealed record PaymentMethodSessionResponse
{
	/// <summary>
	/// Neither this nor Instructions is required, so either, both or neither may be set; check
	/// each.
	/// </summary>
	public string? Url { get; init; }

	public string? Instructions { get; init; }

	public required string Reference { get; init; }

	public override string ToString() => $"{nameof(PaymentMethodSessionResponse)} {{ {nameof(Reference)} = {Reference} }}";
}
