namespace Jalronor.Sdk.Desktop.Network;

/// <summary>  Starts listening on the machine's loopback.  </summary>
public interface ILoopbackListeners
{
  /// <summary>  Starts listening for connections in the loopback address at the port.  </summary>
  LoopbackListening Listen(int port);
}
