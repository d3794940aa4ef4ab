namespace BriroTor.Contracts.Clusters;

/// <summary>
/// The cluster as described, or why it could not be. Exactly one of <see cref="Cluster"/> and
/// <see cref="Refusal"/> is set.
/// </summary>
public sealed record DescribeClusterAnswer
{
    /// <summary>The cluster, when it was described.</summary>
    public ClusterView? Cluster { get; init; }

    /// <summary>Why the cluster could not be described; null when it was.</summary>
    public ClusterRefusal? Refusal { get; init; }

    public static DescribeClusterAnswer Described(ClusterView cluster)
    {
        ArgumentNullException.ThrowIfNull(cluster);
        return new DescribeClusterAnswer { Cluster = cluster };
    }

    public static DescribeClusterAnswer Refused(ClusterRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        return new DescribeClusterAnswer { Refusal = refusal };
    }
}
