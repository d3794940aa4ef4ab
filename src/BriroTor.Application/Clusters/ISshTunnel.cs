using Jalronor.Sdk.Domain;

namespace BriroTor.Application.Clusters;

/// <summary>A live tunnel: clients dial its loopback end with their own protocol and reach the bastion side unaware
/// of the hop. Disposing it ends the accepting loop, refuses the forwards in flight, and ends the transport — but
/// it never disposes the session it borrows, which the connection's owner alone unshares and disposes.</summary>
public interface ISshTunnel : IBrokerConnector, IAsyncDisposable, IDisposable
{
    /// <summary>The failure that made the tunnel come apart — what every later contact reports, as the cluster
    /// connection's does — or none while the session it leans on still stands.</summary>
    Error? Failure { get; }
}
