using Jalronor.Sdk.Domain;
using BriroTor.Application.Groups;
using BriroTor.Application.Messages;
using BriroTor.Application.Topics;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Messages;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Clusters;

/// <summary>Talks to a Kafka cluster through a connection, owning the live connection on the way. Both the admin client
/// and the consumer share the one connection — a principal that may describe a topic may read from it too. Synchronous
/// clients are sealed inside the gateway; only the topic copy, which moves every record of a topic, hands back progress
/// to watch as it goes.</summary>
public interface IKafkaClusterGateway
{
    /// <summary>Opens the connection to the cluster: establishes the admin client and the shared consumer.</summary>
    Task<ClusterReach> OpenAsync(ConnectionId id, ClusterAccess access, CancellationToken cancellationToken);

    /// <summary>Tries the access the form has at hand, without keeping a connection open — the pending connection is
    /// verified rather than borrowed — so the user learns whether it works before saving it.</summary>
    Task<ClusterReach> TestAsync(ClusterAccess access, CancellationToken cancellationToken);

    Task<TopicListing> ListTopicsAsync(ConnectionId id, CancellationToken cancellationToken);

    /// <summary>Describes the cluster reached by the connection — its brokers and the ones among them in charge of
    /// storage.</summary>
    Task<ClusterReach> DescribeAsync(ConnectionId id, CancellationToken cancellationToken);

    Task<Result> CreateTopicAsync(ConnectionId id, TopicSpec spec, CancellationToken cancellationToken);

    Task<Result> DeleteTopicAsync(ConnectionId id, TopicName name, CancellationToken cancellationToken);

    /// <summary>
    /// total is the partition count the topic ends with, not how many are added: a topic of 3
    /// partitions given 5 gains 2.
    /// </summary>
    Task<Result> AddPartitionsAsync(ConnectionId id, TopicName topic, int total, CancellationToken cancellationToken);

    Task<ElectionReport> ElectLeadersAsync(ConnectionId id, TopicName topic, IReadOnlyList<int> partitions,
        LeaderElectionKind kind, CancellationToken cancellationToken);

    Task<PurgeReport> PurgeAsync(ConnectionId id, TopicName topic, IReadOnlyList<PartitionEnd> ends,
        CancellationToken cancellationToken);

    /// <summary>Copies every record of a topic into another topic of the cluster reached by another connection,
    /// reporting after each copied partition both partition counters and the running total of records and bytes.</summary>
    IAsyncEnumerable<CopyProgress> CopyTopicAsync(ConnectionId id, TopicCopy copy, CancellationToken cancellationToken);

    Task<PartitionListing> DescribePartitionsAsync(ConnectionId id, TopicName topic, CancellationToken cancellationToken);

    Task<ConfigListing> DescribeConfigAsync(ConnectionId id, TopicName topic, CancellationToken cancellationToken);

    /// <summary>
    /// With validateOnly set, the cluster checks the changes and reports the result without
    /// applying any of them.
    /// </summary>
    Task<Result> AlterConfigAsync(ConnectionId id, TopicName topic, IReadOnlyList<ConfigChange> changes,
        bool validateOnly, CancellationToken cancellationToken);

    Task<GroupListing> ListConsumerGroupsAsync(ConnectionId id, CancellationToken cancellationToken);

    /// <summary>
    /// Groups are named by a plain string rather than a typed name, so the caller must pass the id
    /// exactly as the cluster lists it.
    /// </summary>
    Task<GroupDescription> DescribeConsumerGroupAsync(ConnectionId id, string group, CancellationToken cancellationToken);

    Task<Result> DeleteConsumerGroupAsync(ConnectionId id, string group, CancellationToken cancellationToken);

    /// <summary>
    /// A record the cluster no longer holds is reported here with the same message GetMessageAsync
    /// gives for it.
    /// </summary>
    Task<MessageReading> ReadMessagesAsync(ConnectionId id, ReadRequest request, CancellationToken cancellationToken);

    /// <summary>Finds the one record the address names — a single fetch at its offset. Reports the exact message
    /// reading shows when the cluster no longer has the record rather than any error at all.</summary>
    Task<MessageLookup> GetMessageAsync(ConnectionId id, MessageAddress address, CancellationToken cancellationToken);

    Task<MessageDelivery> ProduceAsync(ConnectionId id, OutgoingMessage message, CancellationToken cancellationToken);

    /// <summary>
    /// Ends what OpenAsync established under the id, the admin client and the shared consumer
    /// alike; TestAsync keeps nothing open, so there is nothing to close after it.
    /// </summary>
    Task CloseAsync(ConnectionId id, CancellationToken cancellationToken);
}
