namespace Jalronor.Sdk.Desktop.Files;

/// <summary>  Reads the files of the machine the host knows the path of.  </summary>
public interface IMachineFiles
{
  /// <summary>  The content of the file at the path, or the refusal the machine would have made.  </summary>
  Task<MachineFileReading<byte[]>> ReadBytesAsync(string path, CancellationToken cancellationToken);

  /// <summary>  The text of the file at the path, or the refusal the machine would have made.  </summary>
  Task<MachineFileReading<string>> ReadTextAsync(string path, CancellationToken cancellationToken);
}
