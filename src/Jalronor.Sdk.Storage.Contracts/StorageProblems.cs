/*
 * String codes for the storage service's problems. Each code starts with "storage." and names one
 * failure kind. The malformed-request code adds a further "request" level.
 */
namespace Jalronor.Sdk.Storage.Contracts;

/// <summary>
/// Codes of this service's own problems.
/// </summary>
public static class StorageProblems
{
    public const string FileNotFoundCode = "storage.file_not_found";
    public const string ContentTypeNotAllowedCode = "storage.content_type_not_allowed";
    public const string FileTooLargeCode = "storage.file_too_large";
    public const string ProviderUnavailableCode = "storage.provider_unavailable";
    public const string LinkNotSupportedCode = "storage.link_not_supported";
    public const string MalformedRequestCode = "storage.request.malformed";
}
