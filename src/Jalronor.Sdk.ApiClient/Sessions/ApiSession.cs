namespace Jalronor.Sdk.ApiClient.Sessions;

using Jalronor.Sdk.Domain.Identifiers;

/// <summary>The signed-in session: the access token, when it expires, the refresh token and the identity it belongs to.</summary>
public sealed record ApiSession
{
    /// <summary>What is written in place of a token when the session is printed, so the tokens never show up in text.</summary>
    public const string Mask = "********";

    required public string AccessToken { get; init; }

    /// <summary>
    /// This is an absolute instant, not a lifetime in seconds.
    /// </summary>
    required public DateTimeOffset ExpiresAt { get; init; }

    public string? RefreshToken { get; init; }

    public TenantId? TenantId { get; init; }

    public UserId? UserId { get; init; }

    /// <summary>
    /// This replaces the record's generated printing, which would write both tokens out. An absent
    /// refresh token still shows as null, and absent identifiers print as empty.
    /// </summary>
    public override string ToString() =>
        $"{nameof(ApiSession)} {{ {nameof(this.AccessToken)} = {Mask}, {nameof(this.ExpiresAt)} = {this.ExpiresAt:O}, {nameof(this.RefreshToken)} = {(this.RefreshToken is null ? "null" : Mask)}, {nameof(this.TenantId)} = {this.TenantId?.ToCanonicalString()}, {nameof(this.UserId)} = {this.UserId?.ToCanonicalString()} }}";
}
