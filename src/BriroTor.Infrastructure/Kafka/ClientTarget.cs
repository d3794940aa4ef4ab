using Confluent.Kafka;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// The client the token callback is wired to, once construction has built one. The callback
/// needs a client to answer into, and construction cannot supply it — the callback has to ride
/// in the config it builds — so the target is filled in afterwards.
/// </summary>
internal sealed class ClientTarget(IClient client) : IOAuthBearerTarget
{
    /// <summary>
    /// Forwards a fetched token to the client, lifetime in milliseconds, so the client can send it
    /// when it signs in.
    /// </summary>
    public void SetToken(string value, long lifetimeMs, string principal) =>
        client.OAuthBearerSetToken(value, lifetimeMs, principal);

    /// <summary>
    /// Tells the client a token could not be obtained, so its sign-in fails with this reason.
    /// </summary>
    public void SetFailure(string reason) => client.OAuthBearerSetTokenFailure(reason);
}
