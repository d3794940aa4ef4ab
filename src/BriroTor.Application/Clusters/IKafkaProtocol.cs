using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Clusters;

/// <summary>The protocol calls the synchronous client underneath the cluster gateway does not make, such as moving
/// replicas from one broker to another.</summary>
public interface IKafkaProtocol
{
    /// <summary>The API versions the named broker serves, negotiated rather than assumed.</summary>
    Task<ApiVersionsReading> ApiVersionsAsync(ConnectionId id, int broker, CancellationToken cancellationToken);

    /// <summary>The log directories of the chosen brokers, with the sizes of every replica on them and what of each
    /// listed topic is still being copied. No broker being chosen reads every broker; no topic being listed reads all
    /// of them.</summary>
    Task<LogDirsReading> DescribeLogDirsAsync(ConnectionId id, IReadOnlyList<int> brokers,
        IReadOnlyList<TopicName> topics, CancellationToken cancellationToken);

    /// <summary>Asks to move each partition's whole replica set to the broker set it is given, handing the roster back
    /// freshly read from the now-changed cluster. A reassignment the cluster could start is left running for Kafka to
    /// finish in the background.</summary>
    Task<ReassignmentReport> ReassignAsync(ConnectionId id, IReadOnlyList<ReplicaChange> changes,
        CancellationToken cancellationToken);

    /// <summary>The reassignments in flight for the topic, each partition's replica set now against the one it was
    /// heading for; only the partitions with a move running are among them.</summary>
    Task<ReassignmentsReading> ListReassignmentsAsync(ConnectionId id, TopicName topic,
        CancellationToken cancellationToken);
}
