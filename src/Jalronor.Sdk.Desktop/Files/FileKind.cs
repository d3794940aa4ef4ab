namespace Jalronor.Sdk.Desktop.Files;

/// <summary>  What a kind of file is called and the extensions that cover it.  </summary>
/// <param name="name">
///   What the kind is called, as the person picking a file is shown it: e.g., "certificado X.509".
/// </param>
/// <param name="extensions">
///   The extensions, with the dot, of the files of the kind, as `.pem` and `.pfx` are.
/// </param>
public sealed record FileKind
{
  /// <summary>  The kind that names every file.  </summary>
  public static FileKind Any { get; } = new();

  public FileKind(string name, params IReadOnlyList<string> extensions)
  {
    ArgumentException.ThrowIfNullOrWhiteSpace(name);
    ArgumentNullException.ThrowIfNull(extensions);

    // An empty list is refused because empty extensions are what mark FileKind.Any.
    if (extensions.Count == 0)
      throw new ArgumentException(
        "A kind of file covers at least one extension; any file is FileKind.Any.", nameof(extensions));

    foreach (string extension in extensions)
    {
      ArgumentNullException.ThrowIfNull(extension, nameof(extensions));
      // Each extension needs a dot and at least one more character, with no whitespace. ".pem"
      // passes; "pem", "." and ". x" throw. Case is kept as given.
      if (extension.Length < 2 ||
          extension[0] != '.' ||
          extension.Any(char.IsWhiteSpace))
        throw new ArgumentException(
          $"The extension '{extension}' does not start with a dot followed by its name, as '.pem' "
          + "does.",
          nameof(extensions));
    }

    Name = name;
    // Copied, so later changes to the caller's list do not alter the kind.
    Extensions = [.. extensions];
  }

  private FileKind()
  {
    Name = "*";
    Extensions = [];
  }

  /// <summary>  What the kind is called, as the user has it offered to pick the file of the kind.  </summary>
  public string Name { get; }

  /// <summary>
  ///   The extensions of the files of the kind, in the order they are listed in; empty, for the kind
  ///   that names every file.
  /// </summary>
  public IReadOnlyList<string> Extensions { get; }

  /// <summary>  Whether the kind names every file.  </summary>
  public bool IsAny => Extensions.Count == 0;

  /// <summary>  Whether the file at the path is a file of the kind.  </summary>
  /// <remarks>
  ///   The extension is compared without regard to case, so `.PFX` is taken for `.pfx`; the kind
  ///   that names every file covers any path.
  /// </remarks>
  public bool Covers(string path)
  {
    ArgumentNullException.ThrowIfNull(path);

    // Path.GetExtension gives only the last extension, so "a.tar.gz" is matched as ".gz". A path
    // with no extension never matches a named kind.
    return IsAny
      || Extensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
  }

  /// <summary>
  /// Ordinal and order-sensitive, unlike Covers: kinds listing ".PEM" and ".pem", or the same
  /// extensions in another order, are not equal.
  /// </summary>
  public bool Equals(FileKind? other) =>
    other is not null
    && string.Equals(Name, other.Name, StringComparison.Ordinal)
    && Extensions.SequenceEqual(other.Extensions, StringComparer.Ordinal);

  /// <summary>
  /// Hashes by the same ordinal, ordered rule as Equals, so equal kinds hash alike.
  /// </summary>
  public override int GetHashCode()
  {
    var hash = new HashCode();
    hash.Add(Name, StringComparer.Ordinal);
    foreach (string extension in Extensions)
      hash.Add(extension, StringComparer.Ordinal);
    return hash.ToHashCode();
  }
}
