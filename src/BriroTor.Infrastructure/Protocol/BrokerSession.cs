using BriroTor.Application.Clusters;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>One broker, reached, brought through its handshake, ready to be asked things.</summary>
internal sealed class BrokerSession : IDisposable
{
    /// <summary>
    /// The constructor is private so that a session can only come from OpenAsync, already through
    /// its handshake.
    /// </summary>
    private BrokerSession(BrokerConnection connection, BrokerApiVersions versions)
    {
        Connection = connection;
        Versions = versions;
    }

    public BrokerConnection Connection { get; }

    public BrokerApiVersions Versions { get; }

    /// <summary>Dial, introduce, and — when the listener demands it — authenticate. Every step after the first is worded by what the broker answered in the first.</summary>
    public static async Task<BrokerSession> OpenAsync(BrokerEndpoint endpoint, int brokerId, ClusterAccess access, OAuthBearerTokens tokens, CancellationToken cancellationToken)
    {
        Stream stream = await BrokerDialer.OpenAsync(endpoint, access, cancellationToken).ConfigureAwait(false);
        BrokerConnection connection = new(stream, "Garvotec");

        // If negotiation or authentication throws, the caller never receives a session to dispose,
        // so the connection is closed here and the error rethrown.
        try
        {
            BrokerApiVersions versions = await ApiVersionsMessage.NegotiateAsync(connection, brokerId, cancellationToken).ConfigureAwait(false);
            // Authentication is sent only after negotiation, because SaslAuthentication is handed
            // the versions the broker reported.
            if (access.Security.UsesSasl)
                await SaslAuthentication.AuthenticateAsync(connection, versions, access, tokens, cancellationToken).ConfigureAwait(false);

            return new BrokerSession(connection, versions);
        }
        catch
        {
            connection.Dispose();
            throw;
        }
    }

    public void Dispose() => Connection.Dispose();
}
