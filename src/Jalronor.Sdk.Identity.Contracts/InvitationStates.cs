namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// The invitation states a listing filters by.
/// </summary>
public static class InvitationStates
{
    /// <summary>Issued and accepts.</summary>
    public const string Open = "open";

    /// <summary>Lapsed on time.</summary>
    public const string Expired = "expired";

    /// <summary>Revoked outright.</summary>
    public const string Revoked = "revoked";

    /// <summary>Already consumed into a person.</summary>
    public const string Accepted = "accepted";
}
