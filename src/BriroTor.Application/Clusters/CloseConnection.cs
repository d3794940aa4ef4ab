using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Clusters;

/// <summary>Tears down a connection's live state: its bastion tunnel too — the tunnelled ports belong
/// to that connection alone.</summary>
public sealed record CloseConnection(Guid Id) : ICommand;

internal sealed class CloseConnectionHandler : ICommandHandler<CloseConnection>
{
    private readonly IKafkaClusterGateway _clusters;

    public CloseConnectionHandler(IKafkaClusterGateway clusters)
    {
        ArgumentNullException.ThrowIfNull(clusters);
        _clusters = clusters;
    }

    public Task HandleAsync(CloseConnection command, CancellationToken cancellationToken)
    {
        // A null command throws before any teardown starts.
        ArgumentNullException.ThrowIfNull(command);
        // The gateway's task is returned as is, so its failures and cancellation reach the caller
        // unchanged.
        return _clusters.CloseAsync(new ConnectionId(command.Id), cancellationToken);
    }
}
