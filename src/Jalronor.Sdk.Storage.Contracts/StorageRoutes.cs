/*
 * Route templates that carry an {id} placeholder, plus helpers that write a concrete Guid into the
 * same paths. Query parameter names and part names sit alongside the routes.
 */
namespace Jalronor.Sdk.Storage.Contracts;

/// <summary>
/// Route templates of the storage service and helpers that build a file's URLs from its identifier.
/// </summary>
public static class StorageRoutes
{
    public const string Prefix = "/storage";

    public const string FilesSegment = "/files";

    public const string FileSegment = "/files/{id}";

    public const string ContentSegment = "/files/{id}/content";

    public const string LinkSegment = "/files/{id}/link";

    public const string Files = Prefix + FilesSegment;

    public const string File = Prefix + FileSegment;

    public const string Content = Prefix + ContentSegment;

    public const string Link = Prefix + LinkSegment;

    public const string OwnerParameter = "owner";

    public const string TagParameter = "tag";

    public const string PageParameter = "page";

    public const string SizeParameter = "size";

    public const string FilePart = "file";

    public const string NamePart = "name";

    public const string TagsPart = "tags";

    public const string VisibilityPart = "visibility";

    /// <summary>
    /// The "D" format writes the Guid as hyphen-grouped hex digits, so the result is
    /// /storage/files/ followed by that text, matching the File template.
    /// </summary>
    public static string FileOf(Guid id) => $"{Files}/{id:D}";

    /// <summary>
    /// This builds on FileOf, so it keeps the same shape as the Content template, with "/content"
    /// added after the id.
    /// </summary>
    public static string ContentOf(Guid id) => FileOf(id) + "/content";

    /// <summary>
    /// This also builds on FileOf, giving /storage/files/{guid}/link to match the Link template.
    /// </summary>
    public static string LinkOf(Guid id) => FileOf(id) + "/link";
}
