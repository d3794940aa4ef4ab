/*
 * Immutable record holding broker endpoints keyed by int and a string-to-int partition map; both
 * must be set at construction.
 */
namespace BriroTor.Infrastructure.Protocol;

internal sealed record ClusterMap
{
    public required IReadOnlyDictionary<int, BrokerEndpoint> Brokers { get; init; }
    public required IReadOnlyDictionary<string, int> Partitions { get; init; }
}
