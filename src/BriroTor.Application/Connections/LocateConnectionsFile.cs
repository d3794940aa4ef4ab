using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;
using BriroTor.Contracts.Connections;

namespace BriroTor.Application.Connections;

/// <summary>Where a kind of connections file lives by default.</summary>
/// <param name="Kind">The file's kind.</param>
public sealed record LocateConnectionsFile(ConnectionsFileKind Kind) : IQuery<ConnectionsFileLocation>;

/// <summary>Answers with the default place of the kind's file.</summary>
internal sealed class LocateConnectionsFileHandler(IConnectionExchange exchange, IEnumerable<IConnectionImport> imports)
    : IQueryHandler<LocateConnectionsFile, ConnectionsFileLocation>
{
    /// <summary>
    /// Each handler builds its own reader from the injected exchange and imports.
    /// </summary>
    private readonly ConnectionsFileReader _files = new(exchange, imports);

    /// <summary>
    /// Nothing is awaited; the default path is computed at once and returned as a completed task.
    /// </summary>
    public Task<ConnectionsFileLocation> HandleAsync(LocateConnectionsFile query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);
        return Task.FromResult(new ConnectionsFileLocation { Path = _files.DefaultPathOf(query.Kind) });
    }
}
