using System.Diagnostics.CodeAnalysis;
using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Topics;

/// <summary>
/// A validated placement of one partition's replicas: at least one, each a broker of the cluster and
/// none named twice. The first is the preferred leader.
/// </summary>
public sealed record ReplicaAssignment
{
    private ReplicaAssignment(int partition, IReadOnlyList<int> replicas, bool changesFactor)
    {
        Partition = partition;
        Replicas = replicas;
        ChangesFactor = changesFactor;
    }

    public int Partition { get; }

    /// <summary>The brokers to hold the partition, in the order given.</summary>
    public IReadOnlyList<int> Replicas { get; }

    /// <summary>Whether the placement holds a different number of replicas than the partition has now.</summary>
    public bool ChangesFactor { get; }

    /// <summary>
    /// Checks <paramref name="replicas"/> against <paramref name="brokers"/>, the cluster's broker ids.
    /// The first fault found is reported: an empty list, then, broker by broker, one named twice or one
    /// the cluster does not have.
    /// </summary>
    /// <param name="currentFactor">How many replicas the partition has now.</param>
    public static bool TryCreate(
        int partition,
        IReadOnlyList<int> replicas,
        int currentFactor,
        IReadOnlySet<int> brokers,
        [NotNullWhen(true)] out ReplicaAssignment? assignment,
        [NotNullWhen(false)] out Error? error)
    {
        ArgumentNullException.ThrowIfNull(replicas);
        ArgumentNullException.ThrowIfNull(brokers);

        assignment = null;
        error = replicas.Count == 0 ? TopicErrors.ReplicasEmpty() : null;

        var seen = new HashSet<int>();
        foreach (var broker in replicas)
        {
            if (error is not null)
            {
                break;
            }

            error = !seen.Add(broker) ? TopicErrors.ReplicaDuplicated(broker)
                : !brokers.Contains(broker) ? TopicErrors.BrokerUnknown(broker)
                : null;
        }

        if (error is not null)
        {
            return false;
        }

        assignment = new ReplicaAssignment(partition, [.. replicas], replicas.Count != currentFactor);
        return true;
    }
}
