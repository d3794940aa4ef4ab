/*
 * Opens a saved connection's cluster. The handler loads the stored connection and refuses early in
 * three cases: the connection is gone, it has missing secrets, or it asks for Kerberos while the
 * feature is off. It then reads from the secret store only the secrets the connection's settings
 * call for. Those secrets fill a cluster access and SSH credentials. TunnelledReach then opens the
 * cluster, passing through whatever tunnel the connection has. A reach that carries an overview
 * becomes an Opened answer, and anything else becomes a refusal that carries the reach's error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BriroTor.Application.Connections;
using BriroTor.Contracts.Clusters;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Connections;
using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Desktop.Storage;
using Jalronor.Sdk.Domain;

namespace BriroTor.Application.Clusters;

/// <summary>
/// Open a saved connection's cluster.<para/> Opening is an explicit action,
/// so it is a command: nothing reaches a cluster merely because its
/// connection is saved.
/// </summary>
public sealed record OpenConnection(Guid Id) : ICommand<OpenConnectionAnswer>;

internal sealed class OpenConnectionHandler : ICommandHandler<OpenConnection, OpenConnectionAnswer>
{
    private readonly IConnectionRepository _connections;
    private readonly ISecretStore _secrets;
    private readonly IKafkaClusterGateway _clusters;
    private readonly IKafkaFeatures _features;
    private readonly ISshTunnels _tunnels;

    public OpenConnectionHandler(IConnectionRepository connections, ISecretStore secrets, IKafkaClusterGateway clusters, IKafkaFeatures features, ISshTunnels tunnels)
    {
        ArgumentNullException.ThrowIfNull(features);
        ArgumentNullException.ThrowIfNull(tunnels);
        ArgumentNullException.ThrowIfNull(connections);
        ArgumentNullException.ThrowIfNull(secrets);
        ArgumentNullException.ThrowIfNull(clusters);
        _connections = connections;
        _secrets = secrets;
        _clusters = clusters;
        _features = features;
        _tunnels = tunnels;
    }

    public async Task<OpenConnectionAnswer> HandleAsync(OpenConnection command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);
        var id = new ConnectionId(command.Id);
        // The command's raw Guid is wrapped as a ConnectionId, and the same id keys the repository
        // lookup, each secret name and the cluster open.
        var connection = await _connections.GetAsync(id, cancellationToken).ConfigureAwait(false);
        // The connection went away between the UI reading the collection
        // and asking. Refused cleanly rather than raised.
        if (connection == null)
            return OpenConnectionAnswer.Refused(ClusterTranslation.Refusal(ClusterErrors.ConnectionMissing()), null);
        // Refused before any secret is read. Unlike the missing-connection case, a summary exists
        // here, so it travels with the refusal.
        if (connection.MissingSecrets.Count > 0)
            return OpenConnectionAnswer.Refused(ClusterTranslation.Refusal(ClusterErrors.SecretsMissing()), ConnectionTranslation.Summarized(connection));
        // Refused before any secret is read — the protocol is known from
        // the record alone.
        if (connection.Security.Kerberos != null && !_features.Kerberos)
            return OpenConnectionAnswer.Refused(ClusterTranslation.Refusal(ClusterErrors.KerberosUnavailable()), ConnectionTranslation.Summarized(connection));
        // Null when the connection records no password, so the secret store is asked only for
        // secrets that were saved.
        var password = connection.HasPassword ? await _secrets.ReadAsync(ConnectionSecrets.PasswordOf(id), cancellationToken).ConfigureAwait(false) : null;
        // Read only where the TLS identity has a password.
        var keyPassword = connection.Security.Tls is { Identity.HasPassword: true } identity ? await _secrets.ReadAsync(ConnectionSecrets.KeyPasswordOf(id), cancellationToken).ConfigureAwait(false) : null;
        // The client secret is read only when OAuth is configured, and left null otherwise.
        var clientSecret = connection.Security.OAuth != null ? await _secrets.ReadAsync(ConnectionSecrets.OAuthClientSecretOf(id), cancellationToken).ConfigureAwait(false) : null;
        var access = new ClusterAccess
        {
            Servers = connection.Servers,
            Security = connection.Security,
            Password = password,
            KeyPassword = keyPassword,
            ClientSecret = clientSecret,
        };
        // The two tunnel secrets are read individually, each only when the
        // tunnel uses it.
        var credentials = new SshCredentials
        {
            Password = connection.Tunnel is { UsesPassword: true } ? await _secrets.ReadAsync(ConnectionSecrets.SshPasswordOf(id), cancellationToken).ConfigureAwait(false) : null,
            KeyPassphrase = connection.Tunnel is { KeyHasPassphrase: true } ? await _secrets.ReadAsync(ConnectionSecrets.SshKeyPassphraseOf(id), cancellationToken).ConfigureAwait(false) : null,
        };
        // The open call is handed in as a delegate. The cluster is therefore opened with the
        // access that reaching yields as `reached`, not directly with the access built above.
        var reach = await TunnelledReach.ReachAsync(
            _tunnels,
            connection.Tunnel,
            credentials,
            access,
            (reached, token) => _clusters.OpenAsync(id, reached, token),
            cancellationToken).ConfigureAwait(false);
        // The summary is built once and used by both outcomes. An overview on the reach means the
        // cluster opened; without one, the reach's result error is translated into the refusal.
        var summary = ConnectionTranslation.Summarized(connection);
        return reach?.Overview is { } overview
            ? OpenConnectionAnswer.Opened(summary, ClusterTranslation.Viewed(overview))
            : OpenConnectionAnswer.Refused(ClusterTranslation.Refusal(reach!.Result.Error), summary);
    }
}
