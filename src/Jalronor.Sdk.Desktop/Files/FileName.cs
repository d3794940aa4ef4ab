namespace Jalronor.Sdk.Desktop.Files;

/// <summary>
///   Helpers to refuse the names a file is not, as the suggested name a save dialog is given.
/// </summary>
internal static class FileName
{
  public static void ThrowIfNotAFileName(string suggestedName, string parameterName)
  {
    ArgumentException.ThrowIfNullOrWhiteSpace(suggestedName, parameterName);

    // Refuses "." and "..", any directory part that Path.GetFileName would strip, either slash on
    // any platform, and characters invalid in names.
    if (suggestedName is "." or ".." ||
        !string.Equals(Path.GetFileName(suggestedName), suggestedName, StringComparison.Ordinal) ||
        suggestedName.IndexOfAny(['/', '\\']) >= 0 ||
        suggestedName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
      throw new ArgumentException(
        $"'{suggestedName}' is not the name of a file alone.", parameterName);
  }
}
