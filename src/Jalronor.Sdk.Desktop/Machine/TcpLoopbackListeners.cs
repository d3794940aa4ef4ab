/*
 * Starts a TCP listener on the IPv4 loopback at the asked port and hands it back wrapped, or turns
 * a socket failure while starting into a refusal value instead of an exception.
 */
using System.Net;
using System.Net.Sockets;
using Jalronor.Sdk.Desktop.Network;

namespace Jalronor.Sdk.Desktop.Machine;

/// <summary>  Starts listening on the machine's loopback by using TCP.  </summary>
public sealed class TcpLoopbackListeners : ILoopbackListeners
{
  public LoopbackListening Listen(int port)
  {
    // Port 0 passes both checks and lets the system pick a free port, which the wrapped listener
    // then reports as its Port.
    ArgumentOutOfRangeException.ThrowIfNegative(port);
    ArgumentOutOfRangeException.ThrowIfGreaterThan(port, 65535);

    var listener = new TcpListener(IPAddress.Loopback, port);
    try
    {
      listener.Start();
      return LoopbackListening.Listening(new TcpLoopbackListener(listener));
    }
    catch (SocketException ex)
    {
      // The listener failed to start and reaches no caller, so it is disposed here.
      listener.Dispose();

      LoopbackRefusal reason = ex.SocketErrorCode switch
      {
        SocketError.AddressAlreadyInUse => LoopbackRefusal.InUse,
        SocketError.AccessDenied => LoopbackRefusal.Denied,
        _ => LoopbackRefusal.Unavailable,
      };

      return LoopbackListening.Refused(reason);
    }
  }
}
