/*
 * Loads every stored connection, sorts them by name and turns each into a summary, passing along
 * where an unreadable connections file was moved aside, if anywhere.
 */
using System.Globalization;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>Lists the saved connections, first to last by name.</summary>
public sealed record ListSavedConnections : IQuery<SavedConnections>;

internal sealed class ListSavedConnectionsHandler : IQueryHandler<ListSavedConnections, SavedConnections>
{
    /// <summary>
    /// Invariant culture keeps the order the same under any user locale; names that differ only in
    /// case compare equal, and because OrderBy is stable they keep the repository's order.
    /// </summary>
    private static readonly StringComparer Alphabetical = StringComparer.Create(CultureInfo.InvariantCulture, ignoreCase: true);

    private readonly IConnectionRepository _connections;

    public ListSavedConnectionsHandler(IConnectionRepository connections)
    {
        ArgumentNullException.ThrowIfNull(connections);
        _connections = connections;
    }

    public async Task<SavedConnections> HandleAsync(ListSavedConnections query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);
        var stored = await _connections.ListAsync(cancellationToken).ConfigureAwait(false);
        // MovedAside is handed through unchanged, so the list still answers when the stored file
        // had to be set aside.
        return new SavedConnections
        {
            Connections = [.. stored.Connections
                .OrderBy(connection => connection.Name.Value, Alphabetical)
                .Select(ConnectionTranslation.Summarized)],
            UnreadableFileMovedTo = stored.MovedAside,
        };
    }
}
