namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>Request to read one invitation's state — status and inviter — by its opaque URL token.</summary>
/// <remarks>The token rides the body, never the query string, so it lands in no access log.</remarks>
public sealed record ReadInvitationRequest
{
    /// <summary>URL-safe Base64 of the invitation's random token.</summary>
    public string Token { get; init; }

    /// <summary>
    /// Masked so that printing the request cannot leak the token the body rule keeps out of logs.
    /// </summary>
    public override string ToString() => $"{nameof(ReadInvitationRequest)} {{ {nameof(Token)} = ******** }}";
}
