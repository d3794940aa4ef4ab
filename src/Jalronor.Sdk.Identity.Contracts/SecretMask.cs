namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// The mask a redacted secret value renders as.
/// </summary>
public static class SecretMask
{
    /// <summary>The secret-masked placeholder.</summary>
    public const string Value = "********";
}
