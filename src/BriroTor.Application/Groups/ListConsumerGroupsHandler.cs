using Jalronor.Sdk.Application.Handlers;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Groups;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Groups;

namespace BriroTor.Application.Groups;

/// <summary>
/// Lists a connection's consumer groups, ordered by id.
/// </summary>
/// <remarks>
/// Every reason it fails is translated through <see cref="GroupTranslation"/>.
/// </remarks>
internal sealed class ListConsumerGroupsHandler(IKafkaClusterGateway clusters)
    : IQueryHandler<ListConsumerGroups, ConsumerGroupsAnswer>
{
    private readonly IKafkaClusterGateway _clusters = clusters ?? throw new ArgumentNullException(nameof(clusters));

    /// <inheritdoc />
    public async Task<ConsumerGroupsAnswer> HandleAsync(ListConsumerGroups query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);

        var listing = await _clusters.ListConsumerGroupsAsync(new ConnectionId(query.Id), cancellationToken)
            .ConfigureAwait(false);

        // A failed listing and an empty one are different things: one is a call that failed, the
        // other is the broker confirming there are no consumer groups yet.
        if (listing.Groups is not { } groups)
        {
            // Reached only when Groups is null, which the listing always pairs with a failed
            // result.
            return ConsumerGroupsAnswer.Refused(GroupTranslation.Refusal(listing.Result.Error));
        }

        // Ordinal order is the same on every machine and culture: "Zeta" sorts before "alpha"
        // because uppercase letters come first by code point. Equal ids keep the gateway's order.
        return ConsumerGroupsAnswer.Listed([.. groups
            .OrderBy(group => group.Id, StringComparer.Ordinal)
            .Select(group => new ConsumerGroupSummaryView
            {
                Id = group.Id,
                State = GroupTranslation.Viewed(group.State)
            })]);
    }
}
