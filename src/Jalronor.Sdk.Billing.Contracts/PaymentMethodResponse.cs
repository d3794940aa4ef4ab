using System.Text.Json.Serialization;

namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>
/// The account's payment method, when one is on file. <see cref="HasPaymentMethod"/> is
/// <c>false</c> — and the rest <c>null</c> — when the account has none.
/// </summary>
public sealed record PaymentMethodResponse
{
	public bool HasPaymentMethod { get; init; }

	/// <summary>Card brand, e.g. <c>Visa</c>.</summary>
	public string? Brand { get; init; }

	/// <summary>
	/// A string, so leading zeros are kept.
	/// </summary>
	public string? LastFourDigits { get; init; }

	public int? ExpiryMonth { get; init; }

	public int? ExpiryYear { get; init; }

	/// <summary>
	/// Prints only whether a card is on file, leaving brand, digits and expiry out of logs.
	/// </summary>
	public override string ToString() => $"{nameof(PaymentMethodResponse)} {{ {nameof(HasPaymentMethod)} = {HasPaymentMethod} }}";
}
