using System.Net.Sockets;

namespace BriroTor.Application.Clusters;

/// <summary>
/// Opens connections to a cluster's brokers.
/// </summary>
public interface IBrokerConnector
{
    /// <summary>
    /// Opens a tcp connection to the named host and port.
    /// </summary>
    /// <param name="host">The broker host, as the cluster's metadata names it.</param>
    /// <param name="port">The port to connect to.</param>
    /// <param name="cancellationToken">Observed.</param>
    /// <returns>The connected stream, owned by the caller.</returns>
    /// <exception cref="SocketException">The connection could not be established.</exception>
    Task<Stream> ConnectAsync(string host, int port, CancellationToken cancellationToken);
}
