using Jalronor.Sdk.Domain;

namespace Jalronor.Sdk.Desktop.Files;

/// <summary>
///   The errors a reading of a file of the machine fails with when the machine refuses it.
/// </summary>
public static class MachineFileErrors
{
  /// <summary>  The file is not there.  </summary>
  public const string NotFoundCode = "machine-file.not-found";

  /// <summary>  The system does not let the file be read.  </summary>
  public const string DeniedCode = "machine-file.denied";

  /// <summary>  The file cannot be read on this host.  </summary>
  public const string UnavailableCode = "machine-file.unavailable";

  /// <summary>
  /// Each refusal maps to a fixed code, and Subjects holds the member's name, e.g. "NotFound". A
  /// value outside the enum, such as a cast int, throws instead of giving an error.
  /// </summary>
  public static Error Of(MachineFileRefusal refusal) => refusal switch
  {
    MachineFileRefusal.NotFound => new Error
    {
      Code = NotFoundCode, Message = "No file lies at the path.", Subjects = [nameof(MachineFileRefusal.NotFound)],
    },
    MachineFileRefusal.Denied => new Error
    {
      Code = DeniedCode,
      Message = "The system does not let the file be read.",
      Subjects = [nameof(MachineFileRefusal.Denied)],
    },
    MachineFileRefusal.Unavailable => new Error
    {
      Code = UnavailableCode,
      Message = "The file cannot be read on this host.",
      Subjects = [nameof(MachineFileRefusal.Unavailable)],
    },
    _ => throw new ArgumentOutOfRangeException(
      nameof(refusal), refusal, "Not a refusal of a file of the machine."),
  };
}
