using Jalronor.Sdk.Domain;

namespace Jalronor.Sdk.Desktop.Files;

/// <summary>  What was read — its content, when it was there to read — or what the machine refused.  </summary>
public sealed class MachineFileReading<T> where T : class
{
  /// <summary>
  /// Private, so only Read and Refused build it. Exactly one of Content and Refusal is set, and
  /// Outcome agrees with which.
  /// </summary>
  private MachineFileReading(T? content, MachineFileRefusal? refusal, Result outcome)
  {
    Content = content;
    Refusal = refusal;
    Outcome = outcome;
  }

  /// <summary>  The content of the file, `null` when the machine refused to read it.  </summary>
  public T? Content { get; }

  /// <summary>  The reason the machine gave, `null` when the file was read.  </summary>
  public MachineFileRefusal? Refusal { get; }

  /// <summary>  Whether the file was read.  </summary>
  public Result Outcome { get; }

  public static MachineFileReading<T> Read(T content)
  {
    // A null content is refused, so a successful reading always carries content.
    ArgumentNullException.ThrowIfNull(content);

    return new MachineFileReading<T>(content, null, Result.Success());
  }

  /// <summary>
  /// Throws, through MachineFileErrors.Of, for a value that is not a defined refusal.
  /// </summary>
  public static MachineFileReading<T> Refused(MachineFileRefusal refusal) =>
    new(null, refusal, Result.Failure(MachineFileErrors.Of(refusal)));
}
