/*
 * The two strings that StoredFileResponse.Visibility takes. Private is its default.
 */
namespace Jalronor.Sdk.Storage.Contracts;

public static class StoredFileVisibility
{
    public const string Private = "private";
    public const string Public = "public";
}
