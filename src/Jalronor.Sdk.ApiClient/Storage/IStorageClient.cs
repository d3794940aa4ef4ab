using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Storage.Contracts;

namespace Jalronor.Sdk.ApiClient.Storage;

/// <summary>
/// The calls this library makes to the application file store: uploading a file, and
/// reading back, linking and removing stored files.
/// </summary>
public interface IStorageClient
{
    /// <summary>
    /// Uploads a file, and answers with the metadata the store recorded.
    /// </summary>
    Task<ApiResult<StoredFileResponse>> SendAsync(NewStoredFile file, CancellationToken cancellationToken);

    /// <summary>
    /// Answers with every file <paramref name="search"/> narrows to — by owner, by tag,
    /// or as a page of a larger set; <see cref="FileSearch.Mine"/> narrows nothing.
    /// </summary>
    /// <remarks>
    /// None of the files' bytes come with them — <see cref="ContentAsync"/> reads back
    /// one file's bytes.
    /// </remarks>
    Task<ApiResult<StoredFilesResponse>> ListAsync(FileSearch search, CancellationToken cancellationToken);

    /// <inheritdoc cref="ListAsync(FileSearch,CancellationToken)" />
    /// <remarks>
    /// Searches with <see cref="FileSearch.Mine"/>.
    /// </remarks>
    Task<ApiResult<StoredFilesResponse>> ListAsync(CancellationToken cancellationToken) =>
        ListAsync(FileSearch.Mine, cancellationToken);

    /// <summary>
    /// Reads back one file's metadata, without its bytes.
    /// </summary>
    Task<ApiResult<StoredFileResponse>> FileAsync(Guid id, CancellationToken cancellationToken);

    /// <summary>
    /// Reads back the bytes of one file.
    /// </summary>
    Task<ApiResult<StoredFileContent>> ContentAsync(Guid id, CancellationToken cancellationToken);

    /// <summary>
    /// Answers with the address the file can be read back from.
    /// </summary>
    Task<ApiResult<FileLinkResponse>> LinkAsync(Guid id, CancellationToken cancellationToken);

    /// <summary>
    /// Removes a file.
    /// </summary>
    Task<ApiResult> DeleteAsync(Guid id, CancellationToken cancellationToken);
}
