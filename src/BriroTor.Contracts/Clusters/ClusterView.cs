namespace BriroTor.Contracts.Clusters;

/// <summary>
/// A cluster as the explorer shows it: its id, its brokers and which of them is the controller.
/// </summary>
public sealed record ClusterView
{
    /// <summary>The id the cluster reports for itself.</summary>
    public required string ClusterId { get; init; }

    /// <summary>The brokers the cluster reported.</summary>
    public required IReadOnlyList<BrokerView> Brokers { get; init; }

    /// <summary>The node id of the controller, or null when the cluster named none.</summary>
    public int? ControllerId { get; init; }
}
