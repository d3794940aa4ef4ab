using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics
{
    /// <summary>
    /// Changes, or resets, one configuration key of a topic.
    /// </summary>
    /// <remarks>
    /// The handler lists the keys the topic carries first, and <see cref="ConfigChange"/>
    /// turns the request into the change to apply, refusing it before the broker does.
    /// </remarks>
    internal sealed class AlterTopicConfigHandler : ICommandHandler<AlterTopicConfig, AlterTopicConfigAnswer>
    {
        private readonly IKafkaClusterGateway _clusters;

        /// <summary>Initializes a new instance of the <see cref="AlterTopicConfigHandler"/> class.</summary>
        /// <param name="clusters">The gateway to brokers.</param>
        public AlterTopicConfigHandler(IKafkaClusterGateway clusters)
        {
            ArgumentNullException.ThrowIfNull(clusters);
            _clusters = clusters;
        }

        /// <inheritdoc/>
        public async Task<AlterTopicConfigAnswer> HandleAsync(
            AlterTopicConfig command,
            CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(command);

            if (!TopicName.TryParse(command.Topic, out TopicName topic, out Error? rejection))
            {
                // A failed parse always sets the rejection, so Answer sees a real error and
                // reports it as a topic refusal or a cluster refusal.
                return Answer(rejection!);
            }

            ConnectionId id = new(command.Id);

            // The request is checked against the keys the topic carries.
            ConfigListing listing = await _clusters
                .DescribeConfigAsync(id, topic, cancellationToken)
                .ConfigureAwait(false);

            IReadOnlyList<TopicConfigEntry>? described = listing.Entries;

            // Entries is null only for a refused listing, whose Result always carries the error.
            if (described is null)
            {
                return Answer(listing.Result.Error!);
            }

            // Both branches write change and invalid. A reset needs no value, and either way the
            // key is checked against the described entries before any broker is asked.
            bool valid = command.Reset
                ? ConfigChange.TryReset(command.Name, described, out ConfigChange change, out Error? invalid)
                : ConfigChange.TrySet(command.Name, command.Value, described, out change, out invalid);

            if (!valid)
            {
                return Answer(invalid!);
            }

            // First a validate-only pass, so the brokers check the change without
            // applying it; only then is it applied.
            foreach (bool dryRun in new[] { true, false })
            {
                // Any broker error returns at once, so a change refused by the validate-only pass
                // is never applied. An error on the real pass is returned the same way.
                Result done = await _clusters
                    .AlterConfigAsync(id, topic, [change], dryRun, cancellationToken)
                    .ConfigureAwait(false);

                Error? brokerError = done.Error;

                if (brokerError is not null)
                {
                    return Answer(brokerError);
                }
            }

            return AlterTopicConfigAnswer.Done();
        }

        private static AlterTopicConfigAnswer Answer(Error error)
        {
            // Errors about the topic come back as an invalid request. Every other error is
            // reported as refused by the cluster.
            return TopicTranslation.IsOfATopic(error)
                ? AlterTopicConfigAnswer.Invalid(TopicTranslation.Refusal(error))
                : AlterTopicConfigAnswer.RefusedBy(ClusterTranslation.Refusal(error));
        }
    }
}
