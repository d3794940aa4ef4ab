// Stands in for a Kafka broker: the requests it serves, the versions it announces and where each turns flexible.
namespace KafkaBroker;

/// <summary>The request kinds of the Kafka protocol this stand-in answers.</summary>
internal enum ApiKey : short
{
    Produce = 0, Fetch = 1, ListOffsets = 2, Metadata = 3, OffsetCommit = 8, OffsetFetch = 9, FindCoordinator = 10,
    JoinGroup = 11, Heartbeat = 12, LeaveGroup = 13, SyncGroup = 14, DescribeGroups = 15, ListGroups = 16,
    SaslHandshake = 17, ApiVersions = 18, CreateTopics = 19, DeleteTopics = 20, DeleteRecords = 21, InitProducerId = 22,
    DescribeConfigs = 32, DescribeLogDirs = 35, SaslAuthenticate = 36, CreatePartitions = 37, DeleteGroups = 42,
    ElectLeaders = 43, IncrementalAlterConfigs = 44, AlterPartitionReassignments = 45, ListPartitionReassignments = 46,
}

/// <summary>
/// The announced version ranges: the classic (non-flexible) versions wherever the clients accept them, the flexible
/// ones only where a client needs them (ListGroups v4 for the group state, the reassignment requests, DescribeLogDirs
/// and SaslAuthenticate of the app's own client, ApiVersions v3).
/// </summary>
internal static class ApiKeys
{
    public static readonly IReadOnlyDictionary<ApiKey, (short Min, short Max, short FlexibleFrom)> Ranges =
        new Dictionary<ApiKey, (short, short, short)>
        {
            [ApiKey.Produce] = (3, 8, 9),
            [ApiKey.Fetch] = (4, 11, 12),
            [ApiKey.ListOffsets] = (1, 5, 6),
            [ApiKey.Metadata] = (1, 8, 9),
            [ApiKey.OffsetCommit] = (2, 7, 8),
            [ApiKey.OffsetFetch] = (1, 5, 6),
            [ApiKey.FindCoordinator] = (0, 2, 3),
            [ApiKey.JoinGroup] = (0, 5, 6),
            [ApiKey.Heartbeat] = (0, 3, 4),
            [ApiKey.LeaveGroup] = (0, 3, 4),
            [ApiKey.SyncGroup] = (0, 3, 4),
            [ApiKey.DescribeGroups] = (0, 4, 5),
            [ApiKey.ListGroups] = (0, 4, 3),
            [ApiKey.SaslHandshake] = (1, 1, short.MaxValue),
            [ApiKey.ApiVersions] = (0, 3, 3),
            [ApiKey.CreateTopics] = (0, 4, 5),
            [ApiKey.DeleteTopics] = (0, 3, 4),
            [ApiKey.DeleteRecords] = (0, 1, 2),
            [ApiKey.InitProducerId] = (0, 1, 2),
            [ApiKey.DescribeConfigs] = (1, 1, 4),
            [ApiKey.DescribeLogDirs] = (1, 4, 2),
            [ApiKey.SaslAuthenticate] = (0, 2, 2),
            [ApiKey.CreatePartitions] = (0, 1, 2),
            [ApiKey.DeleteGroups] = (0, 1, 2),
            [ApiKey.ElectLeaders] = (0, 1, 2),
            [ApiKey.IncrementalAlterConfigs] = (0, 0, 1),
            [ApiKey.AlterPartitionReassignments] = (0, 0, 0),
            [ApiKey.ListPartitionReassignments] = (0, 0, 0),
        };

    public static bool IsFlexible(ApiKey api, short version) => version >= Ranges[api].FlexibleFrom;
}

/// <summary>The error codes of the Kafka protocol that this stand-in answers with.</summary>
internal static class Errors
{
    public const short None = 0, OffsetOutOfRange = 1, CorruptMessage = 2, UnknownTopicOrPartition = 3,
        NotLeaderOrFollower = 6, NotCoordinator = 16, InvalidTopic = 17, IllegalGeneration = 22,
        InconsistentGroupProtocol = 23, UnknownMemberId = 25, InvalidSessionTimeout = 26, RebalanceInProgress = 27,
        UnsupportedSaslMechanism = 33, IllegalSaslState = 34, UnsupportedVersion = 35, TopicAlreadyExists = 36,
        InvalidPartitions = 37, InvalidReplicationFactor = 38, InvalidReplicaAssignment = 39, InvalidConfig = 40,
        InvalidRequest = 42, SaslAuthenticationFailed = 58, NonEmptyGroup = 68, GroupIdNotFound = 69,
        ElectionNotNeeded = 84, NoReassignmentInProgress = 85;
}
