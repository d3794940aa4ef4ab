/*
 * Takes a folder name, reads every stored connection, and writes back each one that
 * ConnectionFolders.In picks for that name, as its MovedTo(null) result, with one ReplaceAsync
 * call per connection.
 */
using Jalronor.Sdk.Application.Handlers;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

internal sealed class DissolveFolderHandler(IConnectionRepository connections)
    : ICommandHandler<DissolveFolder>
{
    private readonly IConnectionRepository _connections =
        connections ?? throw new ArgumentNullException(nameof(connections));

    public async Task HandleAsync(
        DissolveFolder command,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        // A name that fails to parse ends the command quietly: nothing is read or written, and the
        // parse error is dropped.
        if (!FolderName.TryParse(command.Name, out FolderName name, out _))
        {
            return;
        }

        StoredConnections stored = await _connections
            .ListAsync(cancellationToken)
            .ConfigureAwait(false);

        foreach (ClusterConnection connection in
                 ConnectionFolders.In(stored.Connections, name))
        {
            await _connections
                .ReplaceAsync(connection.MovedTo(null), cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
