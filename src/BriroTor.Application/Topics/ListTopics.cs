using Jalronor.Sdk.Application.Queries;
using Jalronor.Sdk.Application.Handlers;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>
/// Query: list the topics of a connection. <c>Result</c> answers <c>TopicsAnswer</c>, so a listing the
/// cluster refuses still reaches the screen as an answer.
/// </summary>
public sealed record ListTopics(Guid Id) : IQuery<TopicsAnswer>;

/// <summary>
/// Asks the cluster for its topics and answers them in a stable order — the users' topics ahead of the
/// cluster's internal ones, each group by name.
/// </summary>
internal sealed class ListTopicsHandler : IQueryHandler<ListTopics, TopicsAnswer>
{
    private readonly IKafkaClusterGateway _clusters;

    public ListTopicsHandler(IKafkaClusterGateway clusters)
    {
        ArgumentNullException.ThrowIfNull(clusters);

        _clusters = clusters;
    }

    public async Task<TopicsAnswer> HandleAsync(ListTopics query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);

        TopicListing listing = await _clusters
            .ListTopicsAsync(new ConnectionId(query.Id), cancellationToken)
            .ConfigureAwait(false);

        // A refused listing is still returned as an answer, carrying the translated reason.
        if (listing.Topics is not { } topics)
        {
            return TopicsAnswer.Refused(ClusterTranslation.Refusal(listing.Result.Error!));
        }

        // False sorts before true, so user topics come ahead of internal ones. Names are compared
        // ordinally, not by culture, so "Orders" sorts before "audit" because 'O' is below 'a'.
        IReadOnlyList<TopicView> views = topics
            .OrderBy(topic => topic.IsInternal)
            .ThenBy(topic => topic.Name, StringComparer.Ordinal)
            .Select(Viewed)
            .ToList();

        return TopicsAnswer.Listed(views);
    }

    private static TopicView Viewed(TopicSummary topic) => new()
    {
        Name = topic.Name,
        Partitions = topic.Partitions,
        IsInternal = topic.IsInternal
    };
}
