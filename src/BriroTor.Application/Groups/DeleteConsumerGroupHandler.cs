using Jalronor.Sdk.Application.Handlers;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Groups;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Groups;

namespace BriroTor.Application.Groups;

/// <summary>
/// Deletes one consumer group of a connection's cluster.
/// </summary>
/// <remarks>
/// A group the cluster no longer has is answered as already gone, not as a refusal: either way
/// the group is gone. Every other reason it fails is translated through <see cref="GroupTranslation"/>.
/// </remarks>
internal sealed class DeleteConsumerGroupHandler(IKafkaClusterGateway clusters)
    : ICommandHandler<DeleteConsumerGroup, DeleteConsumerGroupAnswer>
{
    private readonly IKafkaClusterGateway _clusters = clusters ?? throw new ArgumentNullException(nameof(clusters));

    /// <inheritdoc />
    public async Task<DeleteConsumerGroupAnswer> HandleAsync(DeleteConsumerGroup command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        var deleted = await _clusters.DeleteConsumerGroupAsync(
            new ConnectionId(command.Id), command.Group, cancellationToken).ConfigureAwait(false);

        return deleted.Error switch
        {
            null => DeleteConsumerGroupAnswer.Deleted(),
            { Code: GroupErrors.GoneCode } => DeleteConsumerGroupAnswer.AlreadyGone(),
            var error => DeleteConsumerGroupAnswer.Refused(GroupTranslation.Refusal(error)),
        };
    }
}
