namespace BriroTor.Contracts.Topics;

/// <summary>The state of a topic copy.</summary>
public enum CopyState
{
    /// <summary>The copy is in progress.</summary>
    Copying,
    /// <summary>The copy finished.</summary>
    Copied,
    /// <summary>The copy was refused.</summary>
    Refused,
}

/// <summary>The kind of leader election.</summary>
public enum ElectionKind
{
    /// <summary>Elect the preferred replica.</summary>
    Preferred,
    /// <summary>Allow an out-of-sync replica to become leader.</summary>
    Unclean,
}

/// <summary>The outcome of a leader election.</summary>
public enum ElectionOutcomeState
{
    /// <summary>A leader was elected.</summary>
    Elected,
    /// <summary>The preferred replica already leads.</summary>
    AlreadyPreferred,
    /// <summary>The election was refused.</summary>
    Refused,
}

/// <summary>The outcome of a purge.</summary>
public enum PurgeOutcomeState
{
    /// <summary>The topic was purged.</summary>
    Purged,
    /// <summary>The purge was refused.</summary>
    Refused,
}

/// <summary>Why reassignment is unavailable.</summary>
public enum ReassignmentUnavailableReason
{
    /// <summary>Blocked by a Kerberos requirement.</summary>
    Kerberos,
    /// <summary>Unsupported by the broker.</summary>
    Unsupported,
}

/// <summary>A topic's cleanup policy.</summary>
public enum TopicCleanup
{
    /// <summary>Old segments are deleted.</summary>
    Delete,
    /// <summary>The log is compacted.</summary>
    Compact,
    /// <summary>The log is compacted and old segments are deleted.</summary>
    CompactAndDelete,
}

/// <summary>A field of a topic form.</summary>
public enum TopicField
{
    /// <summary>The topic name.</summary>
    Name,
    /// <summary>The partition count.</summary>
    Partitions,
    /// <summary>The replication factor.</summary>
    ReplicationFactor,
    /// <summary>Retention in milliseconds.</summary>
    RetentionMs,
    /// <summary>Retention in bytes.</summary>
    RetentionBytes,
    /// <summary>Minimum in-sync replicas.</summary>
    MinInSyncReplicas,
    /// <summary>Further configuration entries.</summary>
    OtherConfigs,
    /// <summary>The replica assignment.</summary>
    Replicas,
}

/// <summary>
/// One concrete validation or refusal reason.
/// </summary>
public enum TopicRefusalReason
{
    /// <summary>No name was supplied.</summary>
    NameRequired,
    /// <summary>The name is too long.</summary>
    NameTooLong,
    /// <summary>The name contains invalid characters.</summary>
    NameInvalid,
    /// <summary>The name is reserved.</summary>
    NameReserved,
    /// <summary>A topic of that name already exists.</summary>
    AlreadyExists,
    /// <summary>The name collides with an existing topic.</summary>
    Collides,
    /// <summary>The partition count is out of range.</summary>
    PartitionsOutOfRange,
    /// <summary>The partition count is not greater than the current count.</summary>
    PartitionsNotIncreased,
    /// <summary>The partition count is invalid.</summary>
    PartitionsInvalid,
    /// <summary>The replication factor is out of range.</summary>
    ReplicationOutOfRange,
    /// <summary>The broker rejected the replication factor.</summary>
    InvalidReplicationFactor,
    /// <summary>The retention is invalid.</summary>
    RetentionInvalid,
    /// <summary>The minimum in-sync replicas is out of range.</summary>
    MinInSyncOutOfRange,
    /// <summary>An advanced-config line is not of the form name=value.</summary>
    ConfigLineInvalid,
    /// <summary>An advanced-config line repeats a name.</summary>
    ConfigDuplicated,
    /// <summary>The broker rejected the request on policy grounds.</summary>
    PolicyViolation,
    /// <summary>The broker reported an internal error.</summary>
    Internal,
    /// <summary>Topic deletion is disabled.</summary>
    DeletionDisabled,
    /// <summary>The purge is not allowed.</summary>
    PurgeNotAllowed,
    /// <summary>The topic no longer exists.</summary>
    Gone,
    /// <summary>A proposed configuration value is invalid.</summary>
    ConfigInvalid,
    /// <summary>A proposed configuration name is read-only.</summary>
    ConfigReadOnly,
    /// <summary>A configuration name or value is too long.</summary>
    ConfigTooLong,
    /// <summary>The copy could not be prepared.</summary>
    CopyFailed,
    /// <summary>A broker is named twice within one partition's replica sequence.</summary>
    ReplicaDuplicated,
    /// <summary>A named broker is unknown.</summary>
    BrokerUnknown,
    /// <summary>A partition carries no replicas.</summary>
    ReplicasEmpty,
    /// <summary>The reassignment failed or could not be confirmed.</summary>
    ReassignmentRefused,
}
