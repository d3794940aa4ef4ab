using BriroTor.Domain.Connections;

namespace BriroTor.Application.Clusters;

/// <summary>Carries brokers' dials through an SSH session of their own. Opening stands a tunnel up; a tunnel that
/// never stands is disposed rather than left half open.</summary>
public interface ISshTunnels
{
    /// <summary>
    /// A tunnel that fails to stand is disposed here, so callers never hold a half-open one.
    /// </summary>
    Task<TunnelOpening> OpenAsync(SshTunnel tunnel, SshCredentials credentials, CancellationToken cancellationToken);
}
