namespace Jalronor.Sdk.Desktop.Files;

/// <summary>  Why the machine did not hand the file it was asked to.  </summary>
public enum MachineFileRefusal
{
  /// <summary>
  /// MachineFileErrors.Of maps every member; a new member without a case there throws.
  /// </summary>
  NotFound,
  Denied,
  Unavailable,
}
