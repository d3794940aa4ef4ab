/*
 * Handles a save-new-connection command by running its fields through ConnectionFields.ReadAsync
 * and returning a refusal answer unless that read succeeds. On success it creates a fresh
 * ConnectionId and writes each secret that the read settings call for to the secret store, under a
 * key derived from that id. After those writes, it adds the ClusterConnection to the repository
 * and returns the id in a saved answer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Desktop.Storage;
using Jalronor.Sdk.Domain.Identifiers;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

internal sealed class SaveNewConnectionHandler
    : ICommandHandler<SaveNewConnection, NewConnectionAnswer>
{
    private readonly IConnectionRepository _connections;
    private readonly ISecretStore _secrets;

    public SaveNewConnectionHandler(
        IConnectionRepository connections, ISecretStore secrets)
    {
        ArgumentNullException.ThrowIfNull(connections);
        ArgumentNullException.ThrowIfNull(secrets);
        _connections = connections;
        _secrets = secrets;
    }

    public async Task<NewConnectionAnswer> HandleAsync(
        SaveNewConnection command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        var read = await ConnectionFields.ReadAsync(
            _connections, null, command.Name, command.Servers, command.Protocol,
            command.Mechanism, command.Username, command.Password, command.Tls,
            command.KeyPassword, command.OAuth, command.ClientSecret,
            command.AwsIam, command.Kerberos, command.Tunnel,
            command.SshPassword, command.SshKeyPassphrase, cancellationToken)
            .ConfigureAwait(false);

        // The pattern matches only when the refusal list is empty and name, servers and security
        // are all non-null, binding those three for the code below; otherwise the read's refusals
        // are returned.
        if (read is not
        {
            Refusals: [],
            Name: { } name,
            Servers: { } servers,
            Security: { } security
        })
        {
            return NewConnectionAnswer.Refused(read.Refusals);
        }

        // The id is created before any secret write because every secret key is derived from it;
        // the same id becomes the entity's Id and the returned value.
        var id = Identifier.New<ConnectionId>();
        // The flag comes from the read security, not from whether command.Password is empty, and
        // it is also stored on the entity as HasPassword.
        var hasPassword = security.UsesPassword;
        if (hasPassword)
        {
            await _secrets
                .WriteAsync(ConnectionSecrets.PasswordOf(id), command.Password, cancellationToken)
                .ConfigureAwait(false);
        }

        if (security.Tls?.Identity.HasPassword is true)
        {
            await _secrets
                .WriteAsync(
                    ConnectionSecrets.KeyPasswordOf(id), command.KeyPassword,
                    cancellationToken).ConfigureAwait(false);
        }

        if (security.OAuth is not null)
        {
            await _secrets
                .WriteAsync(
                    ConnectionSecrets.OAuthClientSecretOf(id), command.ClientSecret,
                    cancellationToken).ConfigureAwait(false);
        }

        // Both SSH secrets depend on the read tunnel rather than command.Tunnel, so a null tunnel
        // skips both writes.
        if (read.Tunnel?.UsesPassword is true)
        {
            await _secrets
                .WriteAsync(
                    ConnectionSecrets.SshPasswordOf(id), command.SshPassword,
                    cancellationToken).ConfigureAwait(false);
        }

        if (read.Tunnel?.KeyHasPassphrase is true)
        {
            await _secrets
                .WriteAsync(
                    ConnectionSecrets.SshKeyPassphraseOf(id),
                    command.SshKeyPassphrase, cancellationToken)
                .ConfigureAwait(false);
        }

        var entity = new ClusterConnection
        {
            Id = id, Name = name, Servers = servers,
            Security = security, HasPassword = hasPassword,
            Tunnel = read.Tunnel
        };
        await _connections.AddAsync(entity, cancellationToken)
            .ConfigureAwait(false);

        return NewConnectionAnswer.Saved(id.Value);
    }
}
