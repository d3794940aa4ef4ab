namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// A page of the identity-admin invitation index. No total count.
/// </summary>
public sealed record InvitationsResponse
{
    public IReadOnlyList<InvitationResponse> Invitations { get; init; } = [];

    /// <summary>
    /// There is no total count, so this response does not say whether further pages exist.
    /// </summary>
    public required int Page { get; init; }

    public required int Size { get; init; }

    public override string ToString() =>
        $"{nameof(InvitationsResponse)} {{ {nameof(Page)} = {Page}, {nameof(Invitations)} = {Invitations.Count} }}";
}
