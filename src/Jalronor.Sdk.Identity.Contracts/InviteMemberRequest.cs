namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// What an inviting administrator sends to bring a person into the instance. The token never appears in
/// the request (the service generates it); the role, when present, names a role by canonical id.
/// </summary>
public sealed record InviteMemberRequest
{
    /// <summary>
    /// Every member is nullable, unlike the responses, so an incomplete request still binds.
    /// </summary>
    public string? Email { get; init; }

    /// <summary>
    /// Seeds the invited name. Optional.
    /// </summary>
    public string? DisplayName { get; init; }

    public string? RoleId { get; init; }

    /// <summary>
    /// Prints no DisplayName.
    /// </summary>
    public override string ToString() =>
        $"{nameof(InviteMemberRequest)} {{ {nameof(Email)} = {Email}, {nameof(RoleId)} = {RoleId} }}";
}
