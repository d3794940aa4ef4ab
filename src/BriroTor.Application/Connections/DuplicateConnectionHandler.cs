/*
 * Copies a saved connection under a new id. It looks up the original, copies each secret the store
 * gives for the original's keys to the matching key of the new id, then adds a record that reuses
 * the original's settings. The record gets a copy name built from every stored name, and the
 * answer carries its summary.
 */
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Desktop.Storage;
using Jalronor.Sdk.Domain.Identifiers;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

internal sealed class DuplicateConnectionHandler(
    IConnectionRepository connections,
    ISecretStore secrets)
    : ICommandHandler<DuplicateConnection, DuplicateConnectionAnswer>
{
    private readonly IConnectionRepository _connections =
        connections ?? throw new ArgumentNullException(nameof(connections));

    private readonly ISecretStore _secrets =
        secrets ?? throw new ArgumentNullException(nameof(secrets));

    public async Task<DuplicateConnectionAnswer> HandleAsync(
        DuplicateConnection command,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        var id = new ConnectionId(command.Id);

        ClusterConnection? original = await _connections
            .GetAsync(id, cancellationToken)
            .ConfigureAwait(false);

        // A missing original returns Gone before any secret is read or written, so nothing is
        // created.
        if (original is null)
        {
            return DuplicateConnectionAnswer.Gone();
        }

        StoredConnections stored = await _connections
            .ListAsync(cancellationToken)
            .ConfigureAwait(false);

        var duplicateId = Identifier.New<ConnectionId>();

        // Zip pairs the two key lists by position, so the nth key of the original goes to the nth
        // key of the copy, and it stops at the shorter list.
        foreach ((string source, string target) in
                 ConnectionSecrets.AllOf(id).Zip(ConnectionSecrets.AllOf(duplicateId)))
        {
            string? secret = await _secrets
                .ReadAsync(source, cancellationToken)
                .ConfigureAwait(false);

            // A secret the store does not return is skipped, so the copy lacks it too; the loop
            // goes on with the next pair.
            if (secret is null)
            {
                continue;
            }

            await _secrets
                .WriteAsync(target, secret, cancellationToken)
                .ConfigureAwait(false);
        }

        // ConnectionCopyName.Of gets the names read before the add, so the copy's own name is
        // never among them.
        var duplicate = new ClusterConnection
        {
            Id = duplicateId,
            Name = ConnectionCopyName.Of(
                original.Name,
                stored.Connections.Select(connection => connection.Name).ToList()),
            Servers = original.Servers,
            Security = original.Security,
            HasPassword = original.HasPassword,
            Tunnel = original.Tunnel,
            Folder = original.Folder,

            // Carried over, never re-derived: a connection that could not be
            // fully opened stays unsaveable until a secret is given, copy or
            // no copy.
            MissingSecrets = original.MissingSecrets
        };

        await _connections.AddAsync(duplicate, cancellationToken)
            .ConfigureAwait(false);

        return DuplicateConnectionAnswer.Duplicated(
            ConnectionTranslation.Summarized(duplicate));
    }
}
