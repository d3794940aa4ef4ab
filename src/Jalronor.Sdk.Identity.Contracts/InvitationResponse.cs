namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// A single invitation, as the <b>reading</b> side sees it — and deliberately without the token. The
/// token is a credential: it travels only in the invitation email and the acceptance URL, and never in
/// a response body an administrator reads. (<see cref="InvitationOfTokenResponse"/> is the
/// unauthenticated resolve-by-token view; this is the administrative one.)
/// </summary>
public sealed record InvitationResponse
{
    public required Guid InvitationId { get; init; }

    public required string Email { get; init; }

    public required string DisplayName { get; init; }

    /// <summary>The role the invitee will receive on acceptance — its canonical id.</summary>
    public required string RoleId { get; init; }

    public required DateTimeOffset InvitedOn { get; init; }

    /// <summary>
    /// Unlike InvitationOfTokenResponse, this record carries no State, so ExpiresOn is the only
    /// expiry signal here.
    /// </summary>
    public required DateTimeOffset ExpiresOn { get; init; }

    /// <summary>
    /// Prints only the id and email, so a logged instance leaves out the display name, role and
    /// dates.
    /// </summary>
    public override string ToString() =>
        $"{nameof(InvitationResponse)} {{ {nameof(InvitationId)} = {InvitationId:D}, {nameof(Email)} = {Email} }}";
}
