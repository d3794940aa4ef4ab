using BriroTor.Contracts.Connections;

namespace BriroTor.Contracts.Clusters;

/// <summary>
/// A connection opened on its cluster, or why it could not be opened.
/// </summary>
/// <remarks>
/// A refusal still names the connection when it was found, so the screen can say which one failed
/// and offer to edit it; only a connection that no longer exists is refused without one.
/// </remarks>
public sealed record OpenConnectionAnswer
{
    /// <summary>The connection asked for; null only when it no longer exists.</summary>
    public SavedConnectionSummary? Connection { get; init; }

    /// <summary>The cluster the connection reached; null when it was refused.</summary>
    public ClusterView? Cluster { get; init; }

    /// <summary>Why the connection could not be opened; null when it was.</summary>
    public ClusterRefusal? Refusal { get; init; }

    /// <summary>Whether the connection reached its cluster.</summary>
    public bool IsOpen => Cluster is not null;

    public static OpenConnectionAnswer Opened(SavedConnectionSummary connection, ClusterView cluster)
    {
        ArgumentNullException.ThrowIfNull(connection);
        ArgumentNullException.ThrowIfNull(cluster);
        return new OpenConnectionAnswer { Connection = connection, Cluster = cluster };
    }

    public static OpenConnectionAnswer Refused(ClusterRefusal refusal, SavedConnectionSummary? connection)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        return new OpenConnectionAnswer { Refusal = refusal, Connection = connection };
    }
}
