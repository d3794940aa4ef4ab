/*
 * Names the Kafka protocol API keys by their wire numbers, backed by short because the protocol
 * carries an API key as a 16-bit integer; only the keys listed here have names.
 */
namespace BriroTor.Application.Clusters;

/// <summary>Kafka protocol API keys the client is asked to use. These have held their numbers across every Kafka
/// release so far.</summary>
public enum KafkaApi : short
{
    /// <summary>
    /// Each value is the number sent on the wire, so changing one would make the client ask for a
    /// different API.
    /// </summary>
    Produce = 0,
    Fetch = 1,
    ListOffsets = 2,
    Metadata = 3,
    /// <summary>
    /// Numbers 4 to 7 are skipped, so casting one of them to this enum gives a value with no name.
    /// </summary>
    OffsetCommit = 8,
    OffsetFetch = 9,
    FindCoordinator = 10,
    JoinGroup = 11,
    Heartbeat = 12,
    LeaveGroup = 13,
    SyncGroup = 14,
    DescribeGroups = 15,
    ListGroups = 16,
    SaslHandshake = 17,
    ApiVersions = 18,
    CreateTopics = 19,
    DeleteTopics = 20,
    DeleteRecords = 21,
    InitProducerId = 22,
    DescribeAcls = 29,
    CreateAcls = 30,
    DeleteAcls = 31,
    DescribeConfigs = 32,
    AlterConfigs = 33,
    AlterReplicaLogDirs = 34,
    DescribeLogDirs = 35,
    SaslAuthenticate = 36,
    CreatePartitions = 37,
    DeleteGroups = 42,
    ElectLeaders = 43,
    IncrementalAlterConfigs = 44,
    AlterPartitionReassignments = 45,
    ListPartitionReassignments = 46,
    OffsetDelete = 47,
    DescribeClientQuotas = 48,
    AlterClientQuotas = 49,
    DescribeUserScramCredentials = 50,
    AlterUserScramCredentials = 51,
    DescribeCluster = 60,
    DescribeProducers = 61,
    DescribeTransactions = 65,
    ListTransactions = 66,
    ConsumerGroupHeartbeat = 68,
    ConsumerGroupDescribe = 69,
    ShareGroupHeartbeat = 76,
    ShareGroupDescribe = 77,
}
