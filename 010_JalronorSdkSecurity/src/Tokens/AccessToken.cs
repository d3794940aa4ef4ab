namespace Jalronor.Sdk.Security.Tokens;

/// <summary>
/// A signed bearer token, and when it stops being accepted.
/// </summary>
public sealed record AccessToken
{
    /// <summary>
    /// Gets the signed token, as it travels in the <c>Authorization</c> header.
    /// </summary>
    public required string Value { get; init; }

    /// <summary>
    /// Gets the instant the token expires.
    /// </summary>
    public required DateTimeOffset ExpiresAt { get; init; }

    /// <summary>
    /// Prints the expiry only, never the token.
    /// </summary>
    public override string ToString() => $"{nameof(AccessToken)} {{ {nameof(ExpiresAt)} = {ExpiresAt:O} }}";
}
