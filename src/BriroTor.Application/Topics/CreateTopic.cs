using System.Collections.Generic;
using System.Linq;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;
using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;

namespace BriroTor.Application.Topics
{
    /// <summary>
    /// Creates a topic.
    /// </summary>
    /// <remarks>
    /// Everything that decides whether the creation is valid is this handler's decision: the
    /// name, the count of the replicas, the options. It asks the cluster for its brokers and its
    /// topics before it asks it to create, so an impossible topic does not leave its door.
    /// </remarks>
    public sealed record CreateTopic(System.Guid Id, string Name, int Partitions, int ReplicationFactor) : ICommand<CreateTopicAnswer>
    {
        /// <summary>How long a message lives, in milliseconds. When not given, the cluster keeps it.</summary>
        public long? RetentionMs { get; init; }

        /// <summary>How much a partition keeps, in bytes. When not given, the cluster keeps it.</summary>
        public long? RetentionBytes { get; init; }

        /// <summary>What it does with a finished log segment. When not given, the cluster keeps it.</summary>
        public TopicCleanup? CleanupPolicy { get; init; }

        /// <summary>How many replicas must be in sync for a write to be taken. When not given, the cluster keeps it.</summary>
        public int? MinInSyncReplicas { get; init; }

        /// <summary>The configuration that is not one Garvotec names, in Kafka's own form.</summary>
        public string OtherConfigs { get; init; }
    }

    /// <summary>
    /// Each step stops the handler when it fails, so the cluster is asked to create only after its
    /// brokers were counted, the spec held, and no existing topic clashed.
    /// </summary>
    internal sealed class CreateTopicHandler : ICommandHandler<CreateTopic, CreateTopicAnswer>
    {
        private readonly IKafkaClusterGateway _clusters;

        public CreateTopicHandler(IKafkaClusterGateway clusters)
        {
            System.ArgumentNullException.ThrowIfNull(clusters);

            _clusters = clusters;
        }

        public async System.Threading.Tasks.Task<CreateTopicAnswer> HandleAsync(CreateTopic command, System.Threading.CancellationToken cancellationToken)
        {
            System.ArgumentNullException.ThrowIfNull(command);

            ConnectionId id = new ConnectionId(command.Id);

            // The count of the brokers is the cluster's: there is no replication to speak of that is
            // higher than the brokers there are.
            ClusterReach reach = await _clusters.DescribeAsync(id, cancellationToken).ConfigureAwait(false);

            ClusterOverview overview = reach.Overview;

            // A missing overview means the cluster could not be described. Nothing is validated
            // then, because the broker count is unknown.
            if (overview is null)
            {
                return CreateTopicAnswer.Refused(ClusterTranslation.Refusal(reach.Result.Error));
            }

            TopicSpec spec;

            if (!TopicSpec.TryCreate(command.Name, command.Partitions, command.ReplicationFactor, overview.Brokers.Count, OptionsOf(command), out spec, out System.Collections.Generic.IReadOnlyList<Error> errors))
            {
                // Every error that TryCreate reports becomes one refusal, in the same order, so
                // the caller sees them all together rather than the first alone.
                System.Collections.Generic.List<TopicRefusal> refusals = new System.Collections.Generic.List<TopicRefusal>();

                refusals.AddRange(System.Linq.Enumerable.Select(errors, TopicTranslation.Refusal));

                return CreateTopicAnswer.Invalid(refusals);
            }

            // The taking is the namespace's, against the listing the cluster rendered: a topic that is
            // already there, and one whose name would be another's after Kafka had replaced its dots.
            // Kafka would refuse the second one itself, but that refusal would not be one the table
            // could read - it would be a cluster's, and the caller would be told to reconnect.
            TopicListing listing = await _clusters.ListTopicsAsync(id, cancellationToken).ConfigureAwait(false);

            System.Collections.Generic.IReadOnlyList<TopicSummary> topics = listing.Topics;

            // A missing listing is a failure of the cluster, not an empty cluster. An empty list
            // passes through to the checks.
            if (topics is null)
            {
                return CreateTopicAnswer.Refused(ClusterTranslation.Refusal(listing.Result.Error));
            }

            Error taken = Taken(spec.Name, topics);

            if (taken is not null)
            {
                return CreateTopicAnswer.Invalid([TopicTranslation.Refusal(taken)]);
            }

            // The listing is a snapshot. A topic made between the listing and this call still
            // comes back here as an error from the cluster.
            Error error = (await _clusters.CreateTopicAsync(id, spec, cancellationToken).ConfigureAwait(false)).Error;

            if (error is not null)
            {
                // Errors the topic translation claims go back as invalid input. Anything else is
                // the cluster's refusal.
                return TopicTranslation.IsOfATopic(error) ? CreateTopicAnswer.Invalid([TopicTranslation.Refusal(error)]) : CreateTopicAnswer.Refused(ClusterTranslation.Refusal(error));
            }

            return CreateTopicAnswer.Done(spec.Name.Value);
        }

        /// <summary>
        /// A null policy leaves the cluster's default in place. An enum value outside the four
        /// named ones throws rather than becoming a refusal. The other options pass through
        /// unchanged for TopicSpec to judge.
        /// </summary>
        private static TopicOptions OptionsOf(CreateTopic command)
        {
            TopicCleanup? policy = command.CleanupPolicy;

            CleanupPolicy? cleanup = policy switch
            {
                null                          => null,
                TopicCleanup.Delete           => CleanupPolicy.Delete,
                TopicCleanup.Compact          => CleanupPolicy.Compact,
                TopicCleanup.CompactAndDelete => CleanupPolicy.CompactAndDelete,
                _                             => throw new System.ArgumentOutOfRangeException(nameof(command), policy, "The policy of cleanup is not one Kafka has."),
            };

            return new TopicOptions
            {
                RetentionMs       = command.RetentionMs,
                RetentionBytes    = command.RetentionBytes,
                Cleanup           = cleanup,
                MinInSyncReplicas = command.MinInSyncReplicas,
                OtherConfigs      = command.OtherConfigs
            };
        }

        /// <summary>
        /// The exact match is checked across the whole listing first, so a duplicate reports
        /// AlreadyExists even when an earlier topic would also collide. The match is ordinal, so
        /// "Orders" and "orders" are different names.
        /// </summary>
        private static Error Taken(TopicName name, System.Collections.Generic.IReadOnlyList<TopicSummary> topics)
        {
            if (topics.Any(topic => string.Equals(topic.Name, name.Value, System.StringComparison.Ordinal)))
            {
                return TopicErrors.AlreadyExists(name.Value);
            }

            foreach (TopicSummary topic in topics)
            {
                // A listed name that does not parse cannot be compared, and is skipped rather than
                // refused.
                if (!TopicName.TryParse(topic.Name, out TopicName other, out _))
                {
                    continue;
                }

                // The first colliding topic in listing order is the one reported. Null means the
                // name is free.
                if (name.CollidesWith(other))
                {
                    return TopicErrors.Collides(other);
                }
            }

            return null;
        }
    }
}
