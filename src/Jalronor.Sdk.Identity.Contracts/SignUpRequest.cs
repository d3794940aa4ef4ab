namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>Request to create a person and their transient tenant in one call.</summary>
public sealed record SignUpRequest
{
    public string Email { get; init; }
    public string DisplayName { get; init; }
    public string Password { get; init; }
    public string TenantName { get; init; }

    /// <summary>
    /// Password is masked and placed last; every other field, Email included, prints in clear.
    /// </summary>
    public override string ToString() => $"{nameof(SignUpRequest)} {{ {nameof(Email)} = {Email}, {nameof(DisplayName)} = {DisplayName}, {nameof(TenantName)} = {TenantName}, {nameof(Password)} = {SecretMask.Value} }}";
}
