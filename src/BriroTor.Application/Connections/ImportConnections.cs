using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Desktop.Storage;
using Jalronor.Sdk.Domain.Identifiers;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// Reads the chosen connections of a shared file and adds them, their secrets
/// landing in the store the connections name them with. A chosen id that is
/// empty or already taken by an existing connection gets a fresh one.
/// </summary>
/// <param name="Path">The existing file, wherever it lives.</param>
/// <param name="Chosen">The connections to add, by position and saved id.</param>
/// <param name="Kind">How the file is read.</param>
public sealed record ImportConnections(
    string Path,
    IReadOnlyList<ImportCandidate> Chosen,
    ConnectionsFileKind Kind = default) : ICommand<ImportConnectionsAnswer>;

internal sealed class ImportConnectionsHandler : ICommandHandler<ImportConnections, ImportConnectionsAnswer>
{
    private readonly IConnectionRepository _connections;
    private readonly ConnectionsFileReader _files;
    private readonly ISecretStore _secrets;

    public ImportConnectionsHandler(
        IConnectionRepository connections,
        IConnectionExchange exchange,
        IEnumerable<IConnectionImport> imports,
        ISecretStore secrets)
    {
        ArgumentNullException.ThrowIfNull(connections);
        ArgumentNullException.ThrowIfNull(secrets);
        _connections = connections;
        _files = new(exchange, imports);
        _secrets = secrets;
    }

    public async Task<ImportConnectionsAnswer> HandleAsync(ImportConnections command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);
        // An unreadable file returns before anything is listed, written or added.
        var read = await _files.ReadAsync(command.Kind, command.Path, cancellationToken).ConfigureAwait(false);
        if (read is null) return ImportConnectionsAnswer.Unreadable();

        var stored = await _connections.ListAsync(cancellationToken).ConfigureAwait(false);
        // Indexes outside the file are dropped and repeated ones keep their first entry. The rest
        // are sorted by position. With four connections read and indexes 3, 1, 3 and 9 chosen, the
        // result holds 1 then 3.
        var chosen = command.Chosen
            .Where(candidate => candidate.Index >= 0 && candidate.Index < read.Count)
            .DistinctBy(candidate => candidate.Index)
            .OrderBy(candidate => candidate.Index)
            .Select(candidate => (
                Connection: read[candidate.Index],
                Id: stored.Connections.Any(saved => saved.Id.Value == candidate.Id) || candidate.Id == Guid.Empty
                    ? Identifier.New<ConnectionId>()
                    : new ConnectionId(candidate.Id)))
            .ToList();

        var arrived = ConnectionArrivals.Of(
            stored.Connections,
            chosen.Select(pair => (pair.Connection.Connection, pair.Id, ReadConnectionsFileHandler.Kept(pair.Connection))));
        // The entry at arrived[index] is taken to belong to chosen[index], so the order of chosen
        // must be kept.
        for (var index = 0; index < arrived.Count; index++)
        {
            // Only non-empty values that the arriving connection needs are stored, keyed by its
            // final id, which may be a fresh one.
            foreach (var secret in chosen[index].Connection.Secrets)
                if (!string.IsNullOrEmpty(secret.Value) && arrived[index].SecretsNeeded.Contains(secret.Key))
                    await _secrets.WriteAsync(
                        ConnectionSecrets.KeyOf(arrived[index].Id, secret.Key), secret.Value, cancellationToken).ConfigureAwait(false);
            // Secrets are written before the connection is added. A failure partway leaves that
            // connection unadded, while earlier ones stay saved.
            await _connections.AddAsync(arrived[index], cancellationToken).ConfigureAwait(false);
        }

        // The answer carries the final ids, including any fresh ones, in file order.
        return ImportConnectionsAnswer.Saved([.. arrived.Select(connection => connection.Id.Value)]);
    }
}
