using BriroTor.Contracts.Connections;

namespace BriroTor.Contracts.Clusters;

/// <summary>
/// What testing a connection's answers came to: the cluster reached, the cluster's refusal, or the
/// fields that kept the test from being tried at all.
/// </summary>
public sealed record TestConnectionAnswer
{
    /// <summary>The cluster reached; null unless the test reached it.</summary>
    public ClusterView? Cluster { get; init; }

    /// <summary>Why the cluster could not be reached; null unless it refused.</summary>
    public ClusterRefusal? Refusal { get; init; }

    /// <summary>
    /// The fields refused before anything was tried. Defaults to empty, so the other answers never
    /// carry a null list.
    /// </summary>
    public IReadOnlyList<ConnectionRefusal> Fields { get; init; } = [];

    public static TestConnectionAnswer Reached(ClusterView cluster)
    {
        ArgumentNullException.ThrowIfNull(cluster);
        return new TestConnectionAnswer { Cluster = cluster };
    }

    public static TestConnectionAnswer Refused(ClusterRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        return new TestConnectionAnswer { Refusal = refusal };
    }

    public static TestConnectionAnswer Invalid(IReadOnlyList<ConnectionRefusal> fields)
    {
        ArgumentNullException.ThrowIfNull(fields);
        // An empty list would give an answer that neither reached, refused nor named a field.
        if (fields.Count is 0)
        {
            throw new ArgumentException(
                "An invalid connection is invalid in at least one field.", nameof(fields));
        }

        return new TestConnectionAnswer { Fields = fields };
    }
}
