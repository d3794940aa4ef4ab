using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Connections;

namespace BriroTor.Ui;

/// <summary>
/// One open connection as the screens hold it: the saved connection and the cluster it reached.
/// </summary>
public sealed record ConnectionSession
{
    /// <summary>The saved connection that was opened.</summary>
    public required SavedConnectionSummary Connection { get; init; }

    /// <summary>The cluster as described when it opened.</summary>
    public required ClusterView Cluster { get; init; }
}
