namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Requests closure of the authenticated user's own account and demographic
/// data.
/// </summary>
/// <remarks>
/// This revokes close-constituent authority for the actor. It does not delete
/// the identity envelope, audit evidence, credential history, operational
/// records, or financial ledgers. Identity and the caller's business runtime
/// commit the requested local close intents in the same local transaction.
/// </remarks>
public sealed record CloseAccountRequest
{
	/// <summary>
	/// Reauthentication proof. The deployment's accounts home realm is the only
	/// durable password authority, so production close accepts only
	/// <c>Password</c>. Realmless development accounts may also send the
	/// development password accepted by Identity.
	/// </summary>
	public string CurrentPassword { get; init; }

	/// <summary>Renders the request with the password masked.</summary>
	public override string ToString() =>
		"CloseAccountRequest { CurrentPassword = ******** }";
}
