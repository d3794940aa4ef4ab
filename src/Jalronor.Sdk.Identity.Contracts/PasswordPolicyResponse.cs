namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// The password rules a new password must satisfy, as the server enforces them.
/// </summary>
public sealed record PasswordPolicyResponse
{
    /// <summary>
    /// The rules.
    /// </summary>
    public required IReadOnlyList<PasswordRuleResponse> Rules { get; init; }
}
