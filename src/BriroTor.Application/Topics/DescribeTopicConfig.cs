/*
 * Answers a query for one topic's configuration on a connection. The handler checks the topic name
 * locally, asks the cluster gateway for the topic's entries, and turns either failure into a
 * refusal through DescriptionTranslation. On success every entry is turned into a view, in a fixed
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;
using Jalronor.Sdk.Domain;

namespace BriroTor.Application.Topics
{
    public sealed record DescribeTopicConfig(System.Guid Id, string Topic) : IQuery<TopicConfigAnswer>;

    internal sealed class DescribeTopicConfigHandler : IQueryHandler<DescribeTopicConfig, TopicConfigAnswer>
    {
        private readonly IKafkaClusterGateway _clusters;

        public DescribeTopicConfigHandler(IKafkaClusterGateway clusters)
        {
            System.ArgumentNullException.ThrowIfNull(clusters);

            _clusters = clusters;
        }

        public async System.Threading.Tasks.Task<TopicConfigAnswer> HandleAsync(DescribeTopicConfig query, System.Threading.CancellationToken cancellationToken)
        {
            System.ArgumentNullException.ThrowIfNull(query);

            // A name that does not parse is refused here, so the cluster is never asked about it.
            if (!TopicName.TryParse(query.Topic, out TopicName name, out Error error))
            {
                return TopicConfigAnswer.Refused(DescriptionTranslation.Refusal(error));
            }

            ConfigListing listing = await _clusters.DescribeConfigAsync(new ConnectionId(query.Id), name, cancellationToken).ConfigureAwait(false);

            IReadOnlyList<TopicConfigEntry> entries = listing.Entries;

            // A null list is how the listing reports a failure; the cause is then read from its
            // Result.
            if (entries is null)
            {
                return TopicConfigAnswer.Refused(DescriptionTranslation.Refusal(listing.Result.Error));
            }

            // Every entry is sent, changed or not. The defaults come last; within each group the
            // entries are ordered by name.
            System.Collections.Generic.List<ConfigEntryView> rendering = new System.Collections.Generic.List<ConfigEntryView>();

            // OrderBy on a bool puts false before true, so non-default entries lead. Example: c
            // (set), a (default), B (default) come out as c, B, a, because ordinal comparison puts
            // uppercase before lowercase.
            rendering.AddRange(entries
                .OrderBy(entry => entry.Origin == ConfigOrigin.Default)
                .ThenBy(entry => entry.Name, System.StringComparer.Ordinal)
                .Select(DescriptionTranslation.Viewed));

            return TopicConfigAnswer.Described(rendering);
        }
    }
}
