using System.IO;

namespace Jalronor.Sdk.ApiClient.Storage;

/// <summary>
/// A file to upload, described to the media type the server should validate it as.
/// </summary>
/// <remarks>
/// Names a <see cref="ContentType"/> as a plain string rather than carrying a typed
/// media type.
/// </remarks>
public sealed record NewStoredFile
{
    /// <summary>The bytes of the file. Not disposed on return: whoever opened the
    /// stream owns it.</summary>
    public required Stream Content { get; init; }

    /// <summary>The name the file is submitted, and recorded, under.</summary>
    public required string Name { get; init; }

    /// <summary>The media type the file is submitted, and accepted, under.</summary>
    public required string ContentType { get; init; }

    /// <summary>What the file is labelled with. The label count and length limits are
    /// the server's, not this library's to guess.</summary>
    public IReadOnlyList<string> Tags { get; init; } = [];

    /// <summary>
    /// Who may read the file back. Defaults to private.
    /// </summary>
    public string Visibility { get; init; } = "private";
}
