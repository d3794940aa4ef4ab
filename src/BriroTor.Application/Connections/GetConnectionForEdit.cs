using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;
using Jalronor.Sdk.Desktop.Storage;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// Reads one saved connection with its secrets, for the connection form.
/// </summary>
/// <param name="Id">The saved connection.</param>
public sealed record GetConnectionForEdit(Guid Id) : IQuery<ConnectionForEdit?>;

/// <summary>
/// Reads the secret store for the connection's own secrets: stored ones come
/// back as the typed value, absent ones as the empty string. Which ones need
/// reading is read off the saved connection itself, so a connection can never
/// be asked about a secret it holds no reference to.
/// </summary>
internal sealed class GetConnectionForEditHandler : IQueryHandler<GetConnectionForEdit, ConnectionForEdit?>
{
    private readonly IConnectionRepository _connections;
    private readonly ISecretStore _secrets;

    public GetConnectionForEditHandler(IConnectionRepository connections, ISecretStore secrets)
    {
        ArgumentNullException.ThrowIfNull(connections);
        ArgumentNullException.ThrowIfNull(secrets);
        _connections = connections;
        _secrets = secrets;
    }

    public async Task<ConnectionForEdit?> HandleAsync(GetConnectionForEdit query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);
        var id = new ConnectionId(query.Id);
        var connection = await _connections.GetAsync(id, cancellationToken).ConfigureAwait(false);
        // An unknown id yields null rather than an exception, so the caller can tell a deleted
        // connection from a failure.
        if (connection is null) return null;

        // Each secret is read only when the saved connection says it holds one; otherwise the
        // value stays null and becomes the empty string below.
        var password = connection.HasPassword
            ? await _secrets.ReadAsync(ConnectionSecrets.PasswordOf(id), cancellationToken).ConfigureAwait(false)
            : null;
        // Tls may be null, so the comparison with true treats a missing TLS block as having no key
        // password.
        var identityPassword = connection.Security.Tls?.Identity.HasPassword == true
            ? await _secrets.ReadAsync(ConnectionSecrets.KeyPasswordOf(id), cancellationToken).ConfigureAwait(false)
            : null;
        var clientSecret = connection.Security.OAuth is not null
            ? await _secrets.ReadAsync(ConnectionSecrets.OAuthClientSecretOf(id), cancellationToken).ConfigureAwait(false)
            : null;
        // Tunnel may be null; a connection without a tunnel reads neither SSH secret.
        var sshPassword = connection.Tunnel?.UsesPassword == true
            ? await _secrets.ReadAsync(ConnectionSecrets.SshPasswordOf(id), cancellationToken).ConfigureAwait(false)
            : null;
        var sshKeyPassphrase = connection.Tunnel?.KeyHasPassphrase == true
            ? await _secrets.ReadAsync(ConnectionSecrets.SshKeyPassphraseOf(id), cancellationToken).ConfigureAwait(false)
            : null;

        // The shared fields come from the same translation the saved list uses, so the form and
        // the list show the same values.
        var summary = ConnectionTranslation.Summarized(connection);
        return new ConnectionForEdit
        {
            Id = summary.Id,
            Name = summary.Name,
            Servers = summary.Servers,
            Protocol = summary.Protocol,
            Mechanism = summary.Mechanism,
            Username = summary.Username,
            Password = password ?? string.Empty,
            Tls = ConnectionTranslation.Tls(connection.Security.Tls),
            KeyPassword = identityPassword ?? string.Empty,
            OAuth = ConnectionTranslation.OAuth(connection.Security.OAuth),
            AwsIam = ConnectionTranslation.AwsIam(connection.Security.AwsIam),
            Kerberos = ConnectionTranslation.Kerberos(connection.Security.Kerberos),
            ClientSecret = clientSecret ?? string.Empty,
            Tunnel = ConnectionTranslation.Tunnel(connection.Tunnel),
            SshPassword = sshPassword ?? string.Empty,
            SshKeyPassphrase = sshKeyPassphrase ?? string.Empty,
            MissingSecrets = summary.MissingSecrets,
        };
    }
}
