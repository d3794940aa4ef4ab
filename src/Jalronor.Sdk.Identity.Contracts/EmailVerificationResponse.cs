namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Returned by the authenticated account's email-verification endpoints. Both the
/// read and the confirmation answer with the address being asked about, so a client
/// can drive its state from either without a second request.
/// </summary>
public sealed record EmailVerificationResponse
{
	/// <summary>The address the proof is about.</summary>
	public required string Email { get; init; }

	/// <summary>Whether that address has been confirmed.</summary>
	public required bool Verified { get; init; }

	/// <summary>When the address was confirmed, or <see langword="null"/> while unverified.</summary>
	public DateTimeOffset? VerifiedOn { get; init; }

	/// <summary>Renders the address and whether it has been confirmed.</summary>
	public override string ToString() =>
		$"EmailVerificationResponse {{ Email = {Email}, Verified = {Verified} }}";
}
