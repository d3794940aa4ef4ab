/*
 * Exports the stored connections picked by identifier to a file the user chooses. The handler
 * lists every stored connection and keeps those whose identifier appears in the command; with no
 * match it reports nothing saved. Otherwise the file dialogue is opened, and the exchange writes
 * the kept connections into the stream it provides. A null destination from the dialogue is
 * answered as not saved.
 */
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Desktop.Files;

namespace BriroTor.Application.Connections;

internal sealed class ExportConnectionsHandler(
    IConnectionRepository connections,
    IConnectionExchange exchange,
    IFileDialogs files) : ICommandHandler<ExportConnections, ExportConnectionsAnswer>
{
    private readonly IConnectionRepository _connections =
        connections ?? throw new ArgumentNullException(nameof(connections));

    private readonly IConnectionExchange _exchange = exchange ?? throw new ArgumentNullException(nameof(exchange));
    private readonly IFileDialogs _files = files ?? throw new ArgumentNullException(nameof(files));

    public async Task<ExportConnectionsAnswer> HandleAsync(
        ExportConnections command,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        var stored = await _connections.ListAsync(cancellationToken).ConfigureAwait(false);
        // The filter runs over the stored list, so the output keeps stored order and a repeated
        // identifier in the command still exports that connection once.
        var chosen = stored.Connections.Where(connection => command.Ids.Contains(connection.Id.Value)).ToList();
        if (chosen.Count == 0)
        {
            return ExportConnectionsAnswer.NotSaved();
        }

        // The destination is asked for only once there is something to put in it, so an empty
        // selection never opens a blank save dialogue. The writing runs inside the chosen stream.
        var destination = await _files.SaveAsync(
                ExportConnections.SuggestedName,
                (stream, token) => _exchange.WriteAsync(stream, chosen, token),
                cancellationToken)
            .ConfigureAwait(false);

        // The reported count is the number of matched records, not the number of identifiers
        // requested.
        return destination is null
            ? ExportConnectionsAnswer.NotSaved()
            : ExportConnectionsAnswer.Saved(destination, chosen.Count);
    }
}
