namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// The invitation an unauthenticated caller resolves from its token — enough for the invite-acceptance
/// page. Carries no identifiers; the whole record expires on <see cref="ExpiresOn"/>.
/// </summary>
public sealed record InvitationOfTokenResponse
{
    public required string Email { get; init; }

    public required string DisplayName { get; init; }

    public required DateTimeOffset ExpiresOn { get; init; }

    /// <summary>
    /// State travels as free text, and this contract fixes no set of values.
    /// </summary>
    public required string State { get; init; }
}
