using BriroTor.Domain.Clusters;

namespace BriroTor.Domain.Topics;

/// <summary>
/// Proposes the replica brokers for the partitions of a topic, spreading them over the
/// racks that the cluster reports for its brokers.
/// </summary>
public static class ReplicaSpread
{
    /// <summary>
    /// Proposes a list of broker ids for each partition. The first id in each list is
    /// the leader.
    /// </summary>
    /// <param name="factors">
    /// The replication factor for each partition. <c>factors.Count</c> is the number of
    /// partitions.
    /// </param>
    /// <param name="brokers">The brokers of the cluster.</param>
    /// <returns>
    /// One list per partition. Each list is as long as the partition's factor, but never
    /// longer than the number of distinct brokers.
    /// </returns>
    public static IReadOnlyList<IReadOnlyList<int>> Propose(
        IReadOnlyList<int> factors,
        IReadOnlyList<Broker> brokers)
    {
        ArgumentNullException.ThrowIfNull(factors);
        ArgumentNullException.ThrowIfNull(brokers);

        // The order is built once and shared by every partition, so two partitions that start at
        // the same offset get the same replicas in the same order.
        var turns = InTurn(brokers);
        var proposed = new List<IReadOnlyList<int>>();

        // Each partition starts one step further along `turns`, so the leaders rotate
        // over the brokers.
        proposed.AddRange(factors.Select((factor, at) =>
        {
            var replicas = new List<int>();
            // A factor below zero gives no replicas and one above the broker count is cut to that
            // count, so no broker repeats within a list; with no brokers every list is empty and
            // the modulo is never reached.
            replicas.AddRange(Enumerable.Range(0, Math.Clamp(factor, 0, turns.Count))
                .Select(next => turns[(at + next) % turns.Count]));
            return (IReadOnlyList<int>)replicas.AsReadOnly();
        }));

        return proposed.AsReadOnly();
    }

    /// <summary>
    /// Orders the broker ids round by round, taking one broker of each rack per round,
    /// so that neighbouring ids sit on different racks.
    /// </summary>
    private static List<int> InTurn(IReadOnlyList<Broker> brokers)
    {
        // One broker without a rack drops rack spreading for the whole cluster, not just for that
        // broker.
        if (brokers.Count == 0 || brokers.Any(static broker => broker.Rack == null))
        {
            // Without a rack for every broker, the brokers are simply taken by id.
            return [.. brokers.Select(static broker => broker.Id).Distinct().Order()];
        }

        // Racks are grouped and ordered by ordinal comparison, so "a" and "A" are different racks
        // and the order does not change with culture.
        var racks = brokers.GroupBy(static broker => broker.Rack, StringComparer.Ordinal)
            .OrderBy(static rack => rack.Key, StringComparer.Ordinal)
            .Select(static rack => rack.Select(static broker => broker.Id).Distinct().Order().ToList())
            .ToList();

        // With racks r1 = [1, 2, 3] and r2 = [4], the order is 1, 4, 2, 3: a rack with fewer
        // brokers drops out of later rounds, so the tail can hold neighbours from the same rack.
        return Enumerable.Range(0, racks.Max(static rack => rack.Count))
            .SelectMany(round => racks.Where(rack => round < rack.Count).Select(rack => rack[round]))
            .ToList();
    }
}
