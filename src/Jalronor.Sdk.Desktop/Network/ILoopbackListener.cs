using System.IO;

namespace Jalronor.Sdk.Desktop.Network;

/// <summary>  The loopback address of one listening port, where connections are accepted.  </summary>
public interface ILoopbackListener : IAsyncDisposable
{
  /// <summary>  The port connections are accepted at, which may not be the port that was asked for.  </summary>
  int Port { get; }

  /// <summary>  The next connection made at the port, as a stream of the bytes exchanged over the connection.  </summary>
  ValueTask<Stream> AcceptAsync(CancellationToken cancellationToken);
}
