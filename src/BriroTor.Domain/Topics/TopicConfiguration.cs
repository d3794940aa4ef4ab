/*
 * Cleanup policy, configuration origin and configuration operation choices; each enum's first
 * member is its zero value.
 */
namespace BriroTor.Domain.Topics;

public enum CleanupPolicy
{
    Delete,
    Compact,
    CompactAndDelete
}

public enum ConfigOrigin
{
    Topic,
    Broker,
    Default
}

public enum ConfigOperation
{
    Set,
    Reset
}
