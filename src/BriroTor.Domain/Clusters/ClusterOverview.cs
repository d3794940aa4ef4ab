namespace BriroTor.Domain.Clusters;

/// <summary>
/// A point-in-time read of the cluster's brokers and controller.
/// </summary>
public sealed record ClusterOverview
{
    public required string ClusterId { get; init; }

    public required IReadOnlyList<Broker> Brokers { get; init; }

    /// <summary>
    /// Not required; left unset it is null, so no controller is recorded.
    /// </summary>
    public int? ControllerId { get; init; }
}
