using System.IO;
using System.Net;
using System.Net.Sockets;
using Jalronor.Sdk.Desktop.Network;

namespace Jalronor.Sdk.Desktop.Machine;

/// <summary>  Listens on the machine's loopback address, at a port the machine is asked for.  </summary>
/// <remarks>
///   <see cref="Port"/> is the port the listener was started at, which may not be the port that was
///   asked for.
/// </remarks>
internal sealed class TcpLoopbackListener(TcpListener listener) : ILoopbackListener
{
  private readonly TcpListener _listener = listener;
  private volatile bool _disposed;

  /// <summary>
  /// Read once at construction, after the listener has started, so asking for port 0 gives the port
  /// the machine picked.
  /// </summary>
  public int Port { get; } = ((IPEndPoint)listener.LocalEndpoint).Port;

  public async ValueTask<Stream> AcceptAsync(CancellationToken cancellationToken)
  {
    Socket connection = await _listener.AcceptSocketAsync(cancellationToken)
      .ConfigureAwait(continueOnCapturedContext: false);
    // The stream owns the accepted socket, so disposing the stream also closes the connection.
    return new NetworkStream(connection, ownsSocket: true);
  }

  public ValueTask DisposeAsync()
  {
    _disposed = true;
    _listener.Dispose();
    return ValueTask.CompletedTask;
  }
}
