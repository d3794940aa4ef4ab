namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Mint a fresh verification token for the caller's own email.
/// </summary>
public sealed record VerifyEmailRequest
{
    /// <summary>Gets the verification token. Redacted in every rendering.</summary>
    public string? Token { get; init; }

    /// <inheritdoc />
    public override string ToString() => $"{nameof(VerifyEmailRequest)} {{ {nameof(Token)} = {SecretMask.Value} }}";
}
