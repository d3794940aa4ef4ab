namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// What a token the OAUTHBEARER refresh resolves is reported to.
/// </summary>
internal interface IOAuthBearerTarget
{
    /// <summary>
    /// Reports a resolved token. A failed refresh goes to SetFailure instead.
    /// </summary>
    void SetToken(string value, long lifetimeMs, string principal);

    /// <summary>The reason, so the failing handshake says why.</summary>
    void SetFailure(string reason);
}
