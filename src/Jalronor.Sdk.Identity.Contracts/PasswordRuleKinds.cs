namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// The kinds of rule a password is checked against.
/// </summary>
public static class PasswordRuleKinds
{
    /// <summary>A minimum character count.</summary>
    public const string MinimumLength = "minimum-length";
}
