/*
 * Turns a connections file into import candidates. The file is read as the requested kind, and its
 * entries are weighed against the saved connections by ConnectionArrivals.Of. Each arrival is then
 * summarized and paired with the file entry at the same position.
 */
namespace BriroTor.Application.Connections;

using System.Collections.Generic;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;
using Jalronor.Sdk.Domain.Identifiers;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

/// Reads a connections file and proposes the entries that are not already among the saved connections.
public sealed record ReadConnectionsFile(string Path, ConnectionsFileKind Kind = default) : IQuery<ConnectionsFileReading>;

internal sealed class ReadConnectionsFileHandler : IQueryHandler<ReadConnectionsFile, ConnectionsFileReading>
{
	private readonly IConnectionRepository _connections;
	private readonly ConnectionsFileReader _files;

	public ReadConnectionsFileHandler(IConnectionRepository connections, IConnectionExchange exchange,
		IEnumerable<IConnectionImport> imports)
	{
		ArgumentNullException.ThrowIfNull(connections);
		_connections = connections;
		// The file reader is built here from the exchange and the import implementations rather
		// than being injected.
		_files = new ConnectionsFileReader(exchange, imports);
	}

	public async Task<ConnectionsFileReading> HandleAsync(ReadConnectionsFile query, CancellationToken cancellationToken)
	{
		ArgumentNullException.ThrowIfNull(query);

		IReadOnlyList<ExchangedConnection>? exchanged =
			await _files.ReadAsync(query.Kind, query.Path, cancellationToken).ConfigureAwait(false);
		// A null reading means the file could not be read as that kind, so the answer is
		// Unreadable and the saved connections are never listed.
		if (exchanged is null)
		{
			return ConnectionsFileReading.Unreadable();
		}

		StoredConnections stored = await _connections.ListAsync(cancellationToken).ConfigureAwait(false);
		// Each entry gets a brand-new ConnectionId and only the keys of secrets that carry a
		// value, so candidate ids never come from the file.
		IReadOnlyList<ClusterConnection> arrivals = ConnectionArrivals.Of(stored.Connections,
			exchanged.Select(entry => (entry.Connection, Identifier.New<ConnectionId>(), Kept(entry))));

		List<ImportCandidate> candidates = [];
		candidates.AddRange(arrivals.Select((connection, index) =>
		{
			SavedConnectionSummary summary = ConnectionTranslation.Summarized(connection);
			// Index, NameInFile, MissingFiles and Warnings come from the file entry at the
			// arrival's own position, while the other fields come from the arrival's summary.
			return new ImportCandidate
			{
				Id = summary.Id,
				Index = index,
				Name = summary.Name,
				NameInFile = exchanged[index].Connection.Name.Value,
				Servers = summary.Servers,
				Protocol = summary.Protocol,
				Initials = summary.Initials,
				Color = summary.Color,
				Folder = summary.Folder,
				Favorite = summary.Favorite,
				MissingSecrets = summary.MissingSecrets,
				MissingFiles = exchanged[index].MissingFiles,
				Warnings = exchanged[index].Warnings
			};
		}));

		return ConnectionsFileReading.Read(candidates);
	}

	/// <summary>
	/// Keeps the keys of secrets whose value is neither null nor empty; for secrets password = "s3"
	/// and token = "", the result is just password.
	/// </summary>
	internal static IReadOnlyCollection<ConnectionSecret> Kept(ExchangedConnection exchanged)
	{
		List<ConnectionSecret> kept = [];
		kept.AddRange(exchanged.Secrets.Where(secret => !string.IsNullOrEmpty(secret.Value)).Select(secret => secret.Key));
		return kept;
	}
}
