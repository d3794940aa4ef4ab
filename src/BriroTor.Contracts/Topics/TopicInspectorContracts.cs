namespace BriroTor.Contracts.Topics;

/// <summary>Where a configuration value came from.</summary>
public enum ConfigEntryOrigin
{
    /// <summary>Overridden on the topic itself.</summary>
    Topic,
    /// <summary>Set on the broker.</summary>
    Broker,
    /// <summary>The compiled default.</summary>
    Default,
}

/// <summary>Why a topic's size could not be read.</summary>
public enum SizeUnavailableReason
{
    /// <summary>The operation is unsupported by the broker.</summary>
    Unsupported,
    /// <summary>The caller may not read the size.</summary>
    Denied,
    /// <summary>The size read was blocked by a Kerberos requirement.</summary>
    Kerberos,
    /// <summary>Any other failure.</summary>
    Failed,
}

/// <summary>Why a topic could not be described.</summary>
public enum TopicDescriptionRefusalReason
{
    /// <summary>The topic no longer exists.</summary>
    TopicGone,
    /// <summary>The caller may not describe the topic.</summary>
    Denied,
    /// <summary>The description did not complete in time.</summary>
    TimedOut,
    /// <summary>Any other failure.</summary>
    Failed,
}
