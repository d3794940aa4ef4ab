namespace BriroTor.Application.Connections;

using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

/// Renames one folder; its connections move with it because they refer to it by name.
public sealed record RenameFolder(string? From, string To) : ICommand<OrganizeAnswer>;

internal sealed class RenameFolderHandler : ICommandHandler<RenameFolder, OrganizeAnswer>
{
	private readonly IConnectionRepository _connections;

	public RenameFolderHandler(IConnectionRepository connections)
	{
		ArgumentNullException.ThrowIfNull(connections);
		_connections = connections;
	}

	public async Task<OrganizeAnswer> HandleAsync(RenameFolder command, CancellationToken cancellationToken)
	{
		ArgumentNullException.ThrowIfNull(command);

		// To is checked before From, so a bad new name is refused even when From names no folder.
		if (!FolderName.TryParse(command.To, out FolderName to, out Error refusal))
		{
			return OrganizeAnswer.Refused(ConnectionTranslation.FolderRefusal(refusal));
		}

		// A null or unparseable From counts as nothing to rename. It succeeds without reading
		// storage.
		if (!FolderName.TryParse(command.From, out FolderName from, out _))
		{
			return OrganizeAnswer.Done(); // there is no folder to rename
		}

		StoredConnections stored = await _connections.ListAsync(cancellationToken).ConfigureAwait(false);

		// A folder only differs from the one it would clash with if the capitalisation did, so any other folder
		// under that name is the one this rename is about to overwrite.
		if (!to.IsTheSameAs(from) && ConnectionFolders.Named(stored.Connections, to) is not null)
		{
			return OrganizeAnswer.Refused(ConnectionTranslation.FolderRefusal(ConnectionErrors.FolderTaken()));
		}

		// When only the capitalisation changes, the connections are still rewritten under the new
		// spelling. They are replaced one by one, so a failure partway leaves the earlier ones
		// already moved.
		foreach (ClusterConnection connection in ConnectionFolders.In(stored.Connections, from))
		{
			await _connections.ReplaceAsync(connection.MovedTo(to), cancellationToken).ConfigureAwait(false);
		}

		return OrganizeAnswer.Done();
	}
}
