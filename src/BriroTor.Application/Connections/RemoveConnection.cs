/*
 * Deletes what is kept for one saved connection, one store after another: the connection record,
 * each secret key that ConnectionSecrets.AllOf derives from its id, its recorded sessions, then
 * its window layouts. Each step is awaited in turn, so if one throws, the stores after it are left
 * untouched.
 */
namespace BriroTor.Application.Connections;

using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Desktop.Storage;
using BriroTor.Application;
using BriroTor.Application.Layout;
using BriroTor.Application.Sessions;
using BriroTor.Domain.Connections;

/// Removes a saved connection - its secrets, its recorded sessions and its windows come away with it.
public sealed record RemoveConnection(Guid Id) : ICommand;

internal sealed class RemoveConnectionHandler : ICommandHandler<RemoveConnection>
{
	private readonly IConnectionRepository _connections;
	private readonly ISecretStore _secrets;
	private readonly IConnectionSessionRepository _sessions;
	private readonly IWindowLayoutRepository _layouts;

	public RemoveConnectionHandler(IConnectionRepository connections, ISecretStore secrets,
		IConnectionSessionRepository sessions, IWindowLayoutRepository layouts)
	{
		ArgumentNullException.ThrowIfNull(connections);
		ArgumentNullException.ThrowIfNull(secrets);
		ArgumentNullException.ThrowIfNull(sessions);
		ArgumentNullException.ThrowIfNull(layouts);
		_connections = connections;
		_secrets = secrets;
		_sessions = sessions;
		_layouts = layouts;
	}

	public async Task HandleAsync(RemoveConnection command, CancellationToken cancellationToken)
	{
		ArgumentNullException.ThrowIfNull(command);

		// The Guid is wrapped once so every store is addressed by the same ConnectionId.
		ConnectionId id = new(command.Id);

		await _connections.RemoveAsync(id, cancellationToken).ConfigureAwait(false);

		// Secrets are kept under string keys derived from the id, so each key is deleted
		// separately, with one awaited call per key.
		foreach (string key in ConnectionSecrets.AllOf(id))
		{
			await _secrets.DeleteAsync(key, cancellationToken).ConfigureAwait(false);
		}

		await _sessions.RemoveAsync(id, cancellationToken).ConfigureAwait(false);
		await _layouts.RemoveAsync(id, cancellationToken).ConfigureAwait(false);
	}
}
