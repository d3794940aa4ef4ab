namespace BriroTor.Contracts.Clusters;

/// <summary>
/// Why a cluster could not be reached or would not do what it was asked, and the words to show.
/// </summary>
public sealed record ClusterRefusal
{
    /// <summary>Why the cluster refused, in stable vocabulary.</summary>
    public required ClusterRefusalReason Reason { get; init; }

    /// <summary>What went wrong, in words.</summary>
    public required string Detail { get; init; }

    /// <summary>
    /// The SSH host and the key it presented, when the refusal is an unknown or changed host key;
    /// null for every other refusal.
    /// </summary>
    public HostKeyView? HostKey { get; init; }
}
