using Jalronor.Sdk.Application.Handlers;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Groups;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Groups;

namespace BriroTor.Application.Groups;

/// <summary>
/// Describes one consumer group of a connection's cluster.
/// </summary>
/// <remarks>
/// Every reason it fails is translated through <see cref="GroupTranslation"/>.
/// </remarks>
internal sealed class DescribeConsumerGroupHandler(IKafkaClusterGateway clusters)
    : IQueryHandler<DescribeConsumerGroup, ConsumerGroupAnswer>
{
    private readonly IKafkaClusterGateway _clusters = clusters ?? throw new ArgumentNullException(nameof(clusters));

    /// <inheritdoc />
    public async Task<ConsumerGroupAnswer> HandleAsync(DescribeConsumerGroup query, CancellationToken cancellationToken)
    {
        // A null query throws rather than becoming a refusal; only a blank group name is answered
        // as one.
        ArgumentNullException.ThrowIfNull(query);

        // A blank name is refused before the cluster is asked.
        if (string.IsNullOrWhiteSpace(query.Group))
        {
            return ConsumerGroupAnswer.Refused(GroupTranslation.Refusal(ClusterErrors.Failed("A group has an id.")));
        }

        // A null Group means the call itself failed, and only then is Result.Error read; a group
        // that came back marked gone is refused as Gone instead.
        var description = await _clusters.DescribeConsumerGroupAsync(
            new ConnectionId(query.Id), query.Group, cancellationToken).ConfigureAwait(false);

        // Two distinct outcomes, never conflated: a group that is simply gone, and a call that
        // never completed (its own failure -- which must never read "gone").
        return description.Group is null
            ? ConsumerGroupAnswer.Refused(GroupTranslation.Refusal(description.Result.Error))
            : description.Group.IsGone
                ? ConsumerGroupAnswer.Refused(GroupTranslation.Refusal(GroupErrors.Gone(string.Empty)))
                : ConsumerGroupAnswer.Described(GroupTranslation.Viewed(query.Group, description.Group));
    }
}
