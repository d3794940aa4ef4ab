namespace Jalronor.Sdk.Desktop.Files;

/// <summary>
///   Asks which file the person working on the machine means to have opened or to save something in.
/// </summary>
public interface IFileDialogs
{
  /// <summary>  A file the person working on the machine chooses to be opened; the path to it, or `null` if the person cancels.  </summary>
  /// <param name="kinds">The kinds of the files the person may choose among.</param>
  Task<string?> OpenAsync(IReadOnlyList<FileKind> kinds, CancellationToken cancellationToken = default);

  /// <summary>  The path a file is saved at, `null` if the person cancels.  </summary>
  /// <param name="suggestedName">The name offered for the file.</param>
  /// <param name="write">
  ///   Writes the file at the chosen path asynchronously.
  /// </param>
  Task<string?> SaveAsync(
    string suggestedName,
    Func<Stream, CancellationToken, Task> write,
    CancellationToken cancellationToken);
}
