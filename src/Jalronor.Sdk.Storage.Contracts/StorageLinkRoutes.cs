namespace Jalronor.Sdk.Storage.Contracts;

/// <summary>
/// Route templates of signed and public file URLs, and helpers that build them.
/// </summary>
public static class StorageLinkRoutes
{
    public const string Prefix = "/storage";

    /// <summary>
    /// {**key} is a catch-all, so the key may contain slashes and takes the rest of the path.
    /// </summary>
    public const string FileSegment = "/files/{**key}";

    public const string File = Prefix + FileSegment;

    public const string PublicFileSegment = "/public/{**key}";

    public const string PublicFile = Prefix + PublicFileSegment;

    public const string ExpiresParameter = "expires";

    public const string SignatureParameter = "signature";

    /// <summary>
    /// Builds a signed file URL; <paramref name="key"/> is written as it is, the signature is escaped.
    /// </summary>
    public static string FileOf(string key, DateTimeOffset expiresAt, string signature)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        ArgumentException.ThrowIfNullOrWhiteSpace(signature);
        // Expiry is sent as whole Unix seconds, so any fraction of a second is dropped.
        return $"{Prefix}/files/{key}?{ExpiresParameter}={expiresAt.ToUnixTimeSeconds()}&{SignatureParameter}={Uri.EscapeDataString(signature)}";
    }

    /// <summary>
    /// The key is appended unescaped; a null, empty or whitespace key throws.
    /// </summary>
    public static string PublicFileOf(string key)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        return Prefix + "/public/" + key;
    }
}
