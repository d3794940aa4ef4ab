using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Jalronor.Sdk.Storage.Contracts;
using Refit;

namespace Jalronor.Sdk.ApiClient.Storage;

/// <summary>
/// The storage service's routes, relative to the verb's route prefix: the
/// client only moves the bytes, it decides nothing about a file's rules.
/// Upload is multipart (Refit builds the form from <see cref="StreamPart"/>
/// and the string aliases).
/// </summary>
internal interface IStorageApi
{
    /// <summary>Store one file. `visibility` is `private` or `public`.</summary>
    [Multipart]
    [Post("./files")]
    Task<IApiResponse<StoredFileResponse>> SendAsync(
        [AliasAs("file")] StreamPart? file,
        [AliasAs("name")] string name,
        [AliasAs("tags")] IEnumerable<string>? tags,
        [AliasAs("visibility")] string visibility,
        CancellationToken cancellationToken = default);

    /// <summary>List files, narrowed to those carrying any one of `tag` (the query parameter repeats for several) and paged.</summary>
    [Get("./files")]
    Task<IApiResponse<StoredFilesResponse>> ListAsync(
        [AliasAs("owner")] Guid? owner = null,
        [Query(CollectionFormat.Multi)][AliasAs("tag")] IEnumerable<string>? tag = null,
        [AliasAs("page")] int? page = null,
        [AliasAs("size")] int? size = null,
        CancellationToken cancellationToken = default);

    /// <summary>One file's metadata.</summary>
    [Get("./files/{id}")]
    Task<IApiResponse<StoredFileResponse>> FileAsync(
        string id,
        CancellationToken cancellationToken = default);

    /// <summary>Open one file's bytes. The response is returned as-is so the consumer chooses whether it buffers, streams, or saves to disk.</summary>
    [Get("./files/{id}/content")]
    Task<HttpResponseMessage> ContentAsync(
        string id,
        CancellationToken cancellationToken = default);

    /// <summary>The file's signed link.</summary>
    [Get("./files/{id}/link")]
    Task<IApiResponse<FileLinkResponse>> LinkAsync(
        string id,
        CancellationToken cancellationToken = default);

    /// <summary>Delete the file and its stored bytes.</summary>
    [Delete("./files/{id}")]
    Task<IApiResponse> DeleteAsync(
        string id,
        CancellationToken cancellationToken = default);
}
