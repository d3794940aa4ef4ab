namespace BriroTor.Application.Connections;

using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using BriroTor.Application;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

/// Moves one saved connection to a folder, or to no folder at all.
public sealed record MoveConnectionToFolder(Guid Id, string? Folder) : ICommand<OrganizeAnswer>;

internal sealed class MoveConnectionToFolderHandler : ICommandHandler<MoveConnectionToFolder, OrganizeAnswer>
{
	private readonly IConnectionRepository _connections;

	public MoveConnectionToFolderHandler(IConnectionRepository connections)
	{
		ArgumentNullException.ThrowIfNull(connections);
		_connections = connections;
	}

	public async Task<OrganizeAnswer> HandleAsync(MoveConnectionToFolder command, CancellationToken cancellationToken)
	{
		ArgumentNullException.ThrowIfNull(command);

		// A null Folder means no folder at all. Only text that is present gets parsed, and a
		// refused name returns before storage is read.
		FolderName? folder = null;
		if (command.Folder is not null && !FolderName.TryParse(command.Folder, out folder, out Error refusal))
		{
			return OrganizeAnswer.Refused(ConnectionTranslation.FolderRefusal(refusal));
		}

		StoredConnections stored = await _connections.ListAsync(cancellationToken).ConfigureAwait(false);

		// SingleOrDefault throws if two saved connections carry the same id. A missing id is
		// refused as ConnectionGone.
		ClusterConnection? current = stored.Connections.SingleOrDefault(saved => saved.Id.Value == command.Id);
		if (current is null)
		{
			return OrganizeAnswer.Refused(OrganizeRefusalReason.ConnectionGone);
		}

		// Moving a connection into a folder that only differed by letter case files it under the folder the
		// rest of the cluster already uses, rather than opening a second folder that looks identical.
		FolderName? placed = folder is null ? null : ConnectionFolders.Named(stored.Connections, folder) ?? folder;

		// When placed is null, the connection is moved out of any folder.
		await _connections.ReplaceAsync(current.MovedTo(placed), cancellationToken).ConfigureAwait(false);
		return OrganizeAnswer.Done();
	}
}
