namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>Request for the authenticated user to set their own display name.</summary>
public sealed record RenameUserRequest
{
    /// <summary>
    /// No ToString override; the display name prints in clear.
    /// </summary>
    public string DisplayName { get; init; }
}
