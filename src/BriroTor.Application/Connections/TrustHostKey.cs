using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>Records that a tunnelled connection's host key has been seen and accepted — the second
/// contact verifies against what was accepted then. Only a tunnelled connection carries
/// one; cold on a direct one.</summary>
public sealed record TrustHostKey(Guid Id, string Fingerprint) : ICommand;

internal sealed class TrustHostKeyHandler : ICommandHandler<TrustHostKey>
{
    private readonly IConnectionRepository _connections;

    public TrustHostKeyHandler(IConnectionRepository connections)
    {
        ArgumentNullException.ThrowIfNull(connections);
        _connections = connections;
    }

    public async Task HandleAsync(TrustHostKey command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        ClusterConnection? connection = await _connections.GetAsync(new ConnectionId(command.Id),
                cancellationToken)
            .ConfigureAwait(false);

        // An unknown id, a direct connection or a blank fingerprint does nothing and throws
        // nothing, so a key is only ever recorded on a tunnelled connection.
        if (connection?.Tunnel is null || string.IsNullOrWhiteSpace(command.Fingerprint))
        {
            return;
        }

        // The stored connection is replaced whole by the one TrustingHostKey returns.
        await _connections.ReplaceAsync(connection.TrustingHostKey(command.Fingerprint),
                cancellationToken)
            .ConfigureAwait(false);
    }
}
