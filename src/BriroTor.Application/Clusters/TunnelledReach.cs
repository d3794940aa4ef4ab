using BriroTor.Domain.Connections;
using Jalronor.Sdk.Desktop;

namespace BriroTor.Application.Clusters;

/// <summary>
/// Reaches a broker through its SSH tunnel when there is one, on the same terms as reaching it directly
/// otherwise — the same work, arrived at either way, rather than a parallel path of its own.
/// </summary>
internal static class TunnelledReach
{
    /// <summary>
    /// Reaches the cluster on its terms, through the tunnel's opening broker connector when it routes
    /// through one and on the cluster's own connector otherwise.
    /// </summary>
    /// <remarks>
    /// A tunnel that cannot open is reported as refused, never reached. A reach through an opened tunnel
    /// that still produced an overview is returned as it is, even where the tunnel reports a failure.
    /// </remarks>
    public static async Task<ClusterReach> ReachAsync(ISshTunnels tunnels, SshTunnel? tunnel,
                                                      SshCredentials? credentials, ClusterAccess access,
                                                      Func<ClusterAccess, CancellationToken, Task<ClusterReach>> reach,
                                                      CancellationToken cancellationToken)
    {
        // Without a tunnel, the access goes to reach unchanged and the tunnels are never opened.
        if (tunnel is null)
            return await reach(access, cancellationToken).ConfigureAwait(false);

        var opening = await tunnels.OpenAsync(tunnel, credentials, cancellationToken).ConfigureAwait(false);
        // A TunnelOpening's tunnel is null exactly when it was refused, so when there is no tunnel
        // the refusal is the reason to report and reach never runs.
        if (opening is not { Tunnel: { } openedTunnel })
            return ClusterReach.Refused(opening!.Refusal!);

        // The with-expression copies the access, so the caller's access keeps its own route; only
        // the copy routes brokers through the opened tunnel.
        var reaching = await reach(access with { Route = new BrokerRoute { Connector = openedTunnel } }, cancellationToken)
                               .ConfigureAwait(false);
        // An overview outranks a tunnel failure; a reach is replaced by the tunnel's failure only
        // when it yields no overview and the tunnel reports a failure.
        return reaching.Overview is not null || openedTunnel.Failure is null ? reaching : ClusterReach.Refused(openedTunnel.Failure);
    }
}

/// <summary>
/// The outcome of opening an SSH tunnel: the opened tunnel through which a cluster's brokers are reached,
/// or the reason it did not open.
/// </summary>
/// <remarks>
/// On an opening the answer is <see cref="Opened"/>, carrying the opened tunnel;
/// otherwise <see cref="Refused"/>, the reason as a <see cref="Jalronor.Sdk.Domain.Error"/>. The
/// tunnel is <c>null</c> in exactly the refused case, so "opened" is <c>Tunnel is not null</c>.
/// </remarks>
public sealed record TunnelOpening
{
    /// <summary>Means the tunnel has opened, whose <paramref name="tunnel"/> accepts a cluster's brokers.</summary>
    /// <param name="tunnel">The opened lifetime; non-null.</param>
    public static TunnelOpening Opened(ISshTunnel tunnel)
    {
        // Rejecting null here keeps the rule that Tunnel is null only on a refusal.
        ArgumentNullException.ThrowIfNull(tunnel);
        return new TunnelOpening { Tunnel = tunnel };
    }

    /// <summary>Means the tunnel has not opened, for the reason carried by <paramref name="refusal"/>.</summary>
    /// <param name="refusal">Why the tunnel did not open; non-null.</param>
    public static TunnelOpening Refused(Jalronor.Sdk.Domain.Error refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        return new TunnelOpening { Refusal = refusal };
    }

    /// <summary>The opened lifetime, or <c>null</c> where the tunnel has not opened.</summary>
    public ISshTunnel? Tunnel { get; private init; }

    /// <summary>Why the tunnel has not opened, or <c>null</c> where it has; described technically, not for display.</summary>
    public Jalronor.Sdk.Domain.Error? Refusal { get; private init; }
}
