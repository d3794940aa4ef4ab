using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Desktop.Storage;

namespace BriroTor.Application.Connections;

internal sealed class EditConnectionHandler(IConnectionRepository connections, ISecretStore secrets)
    : ICommandHandler<EditConnection, EditConnectionAnswer>
{
    private readonly IConnectionRepository _connections =
        connections ?? throw new ArgumentNullException(nameof(connections));

    private readonly ISecretStore _secrets = secrets ?? throw new ArgumentNullException(nameof(secrets));

    public async Task<EditConnectionAnswer> HandleAsync(EditConnection command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        var id = new ConnectionId(command.Id);
        // An unknown id answers Missing before any field is read or any secret is touched.
        var existing = await _connections.GetAsync(id, cancellationToken).ConfigureAwait(false);
        if (existing is null)
        {
            return EditConnectionAnswer.Missing();
        }

        var fields = await ConnectionFields.ReadAsync(
                _connections,
                id,
                command.Name,
                command.Servers,
                command.Protocol,
                command.Mechanism,
                command.Username,
                command.Password,
                command.Tls,
                command.KeyPassword,
                command.OAuth,
                command.ClientSecret,
                command.AwsIam,
                command.Kerberos,
                command.Tunnel,
                command.SshPassword,
                command.SshKeyPassphrase,
                cancellationToken)
            .ConfigureAwait(false);

        // A null refusal list counts as refused, just as a non-empty one does, and so does any
        // absent name, servers or security.
        if (fields is null || fields.Refusals?.Count != 0 || fields.Name is null || fields.Servers is null
            || fields.Security is null)
        {
            return EditConnectionAnswer.Refused(fields!.Refusals);
        }

        // Every secret is written before the record is replaced, so a failing write leaves the
        // stored record as it was.
        var passwordKey = ConnectionSecrets.PasswordOf(id);
        if (fields.Security.UsesPassword)
        {
            await _secrets.WriteAsync(passwordKey, command.Password, cancellationToken).ConfigureAwait(false);
        }

        // A client key and its passphrase live together, so the secret is written exactly when the
        // key asks for one and erased when the key carries none.
        var keyPasswordKey = ConnectionSecrets.KeyPasswordOf(id);
        // Writes only when a TLS identity exists and asks for a password; the deletion after the
        // replace uses the exact opposite test.
        if (fields.Security.Tls?.Identity.HasPassword == true)
        {
            await _secrets.WriteAsync(keyPasswordKey, command.KeyPassword, cancellationToken).ConfigureAwait(false);
        }

        // The client secret is written exactly when OAuth is chosen.
        var clientSecretKey = ConnectionSecrets.OAuthClientSecretOf(id);
        if (fields.Security.OAuth is not null)
        {
            await _secrets.WriteAsync(clientSecretKey, command.ClientSecret, cancellationToken).ConfigureAwait(false);
        }

        // The SSH secrets follow the tunnel exactly as the key passphrase follows TLS: written
        // when one is chosen, erased when one is not.
        var sshPasswordKey = ConnectionSecrets.SshPasswordOf(id);
        if (fields.Tunnel?.UsesPassword == true)
        {
            await _secrets.WriteAsync(sshPasswordKey, command.SshPassword, cancellationToken).ConfigureAwait(false);
        }

        var sshKeyPassphraseKey = ConnectionSecrets.SshKeyPassphraseOf(id);
        if (fields.Tunnel?.KeyHasPassphrase == true)
        {
            await _secrets.WriteAsync(sshKeyPassphraseKey, command.SshKeyPassphrase, cancellationToken)
                .ConfigureAwait(false);
        }

        // HasPassword is taken from the new security settings, not from the old record, so it
        // follows the chosen method.
        await _connections.ReplaceAsync(
            new ClusterConnection
            {
                Id = id,
                Name = fields.Name,
                Servers = fields.Servers,
                Security = fields.Security,
                HasPassword = fields.Security.UsesPassword,
                Tunnel = fields.Tunnel,
                // Editing a record never changes where it sits in the tree or whether it is starred;
                // an edit rebuilds the record whole, so it carries the stored placement through untouched.
                Folder = existing.Folder,
                Favorite = existing.Favorite,
            },
            cancellationToken).ConfigureAwait(false);

        // The applicable rows were overwritten just above. The rows that the chosen method does not
        // use are stranded secrets, so each of them is deleted once the record is replaced.
        if (!fields.Security.UsesPassword)
        {
            await _secrets.DeleteAsync(passwordKey, cancellationToken).ConfigureAwait(false);
        }

        // True when there is no TLS, no identity, or an identity without a password.
        if (fields.Security.Tls?.Identity is not { HasPassword: true })
        {
            await _secrets.DeleteAsync(keyPasswordKey, cancellationToken).ConfigureAwait(false);
        }

        if (fields.Security.OAuth is null)
        {
            await _secrets.DeleteAsync(clientSecretKey, cancellationToken).ConfigureAwait(false);
        }

        // A connection without a tunnel also lands here, so removing the tunnel drops both SSH
        // secrets.
        if (fields.Tunnel?.UsesPassword != true)
        {
            await _secrets.DeleteAsync(sshPasswordKey, cancellationToken).ConfigureAwait(false);
        }

        if (fields.Tunnel?.KeyHasPassphrase != true)
        {
            await _secrets.DeleteAsync(sshKeyPassphraseKey, cancellationToken).ConfigureAwait(false);
        }

        return EditConnectionAnswer.Saved();
    }
}
