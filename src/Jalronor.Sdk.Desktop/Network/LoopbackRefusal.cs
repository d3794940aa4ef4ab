namespace Jalronor.Sdk.Desktop.Network;

/// <summary>  Why the machine would not let the loopback be listened on.  </summary>
public enum LoopbackRefusal
{
  /// <summary>  The port is taken, and it cannot be shared.  </summary>
  InUse,

  /// <summary>  The machine does not let the port of the loopback be listened on.  </summary>
  Denied,

  /// <summary>  The loopback cannot be listened on for any other reason.  </summary>
  Unavailable,
}
