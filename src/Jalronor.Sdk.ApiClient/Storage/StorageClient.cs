using System.Net.Http;
using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Storage.Contracts;
using Refit;

namespace Jalronor.Sdk.ApiClient.Storage;

/// <summary>
/// Implementation of <see cref="IStorageClient"/> backed by the registered <see cref="IStorageApi"/>,
/// mapping every outcome to an <see cref="ApiResult"/>.
/// </summary>
internal sealed class StorageClient : IStorageClient
{
    private readonly IStorageApi _api;

    /// <summary>
    /// Creates a client over the given raw storage API.
    /// </summary>
    /// <exception cref="ArgumentNullException"><paramref name="api"/> is <see langword="null"/>.</exception>
    public StorageClient(IStorageApi api)
    {
        ArgumentNullException.ThrowIfNull(api);
        _api = api;
    }

    /// <inheritdoc />
    public async Task<ApiResult<StoredFileResponse>> SendAsync(
        NewStoredFile file, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(file);

        // The caller's stream goes into the multipart part under the file's name and media type.
        // It is not disposed here.
        var part = new StreamPart(file.Content, file.Name, file.ContentType);
        return await ApiResults.AsResultAsync(
            _api.SendAsync(part, file.Name, file.Tags, file.Visibility, cancellationToken))
            .ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<ApiResult<StoredFilesResponse>> ListAsync(
        FileSearch search, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(search);

        // An empty tag list is passed as null, so no tag narrowing is sent.
        return await ApiResults.AsResultAsync(
            _api.ListAsync(search.Owner, search.Tags.Count == 0 ? null : search.Tags, search.Page, search.Size,
                cancellationToken))
            .ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<ApiResult<StoredFileResponse>> FileAsync(
        Guid id, CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.FileAsync(id.ToString("D"), cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc />
    public async Task<ApiResult<FileLinkResponse>> LinkAsync(Guid id, CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.LinkAsync(id.ToString("D"), cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc />
    public async Task<ApiResult> DeleteAsync(Guid id, CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.DeleteAsync(id.ToString("D"), cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc />
    /// <remarks>
    /// Reads the body of a successful answer as a stream rather than buffering it; the
    /// returned content owns the answer until it is disposed. A failed answer is read
    /// whole as a problem and disposed here.
    /// </remarks>
    public async Task<ApiResult<StoredFileContent>> ContentAsync(
        Guid id, CancellationToken cancellationToken)
    {
        HttpResponseMessage answer;
        try
        {
            // The id is sent in its hyphenated "D" form, as the other calls send it.
            answer = await _api.ContentAsync(id.ToString("D"), cancellationToken).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is HttpRequestException or TimeoutException)
        {
            // Only transport failures and timeouts become a no-answer problem. Any other
            // exception, cancellation included, reaches the caller.
            return ApiResult<StoredFileContent>.Failure(ApiProblemReader.OfNoAnswer(exception));
        }

        if (!answer.IsSuccessStatusCode)
        {
            // Nothing is handed back on failure that could own the answer, so it is disposed here.
            using (answer)
            {
                // The whole body is read as text for the problem reader, under the caller's token.
                var body = await answer.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                return ApiResult<StoredFileContent>.Failure(
                    ApiProblemReader.Read(answer.StatusCode, body, answer.ReasonPhrase));
            }
        }

        // The answer is not disposed on success. Ownership passes to StoredFileContent, whose
        // disposal releases the connection.
        return ApiResult<StoredFileContent>.Success(
            new StoredFileContent(
                await answer.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false),
                answer)
            {
                ContentType = answer.Content.Headers.ContentType?.MediaType,
                FileName = ProposedFileName(answer),
                SizeInBytes = answer.Content.Headers.ContentLength,
            });
    }

    /// <summary>
    /// The answer's proposed file name, or <see langword="null"/> when it has none.
    /// </summary>
    private static string? ProposedFileName(HttpResponseMessage answer)
    {
        var disposition = answer.Content.Headers.ContentDisposition;
        // Without a Content-Disposition header there is no proposed name.
        if (disposition is null)
            return null;

        // The encoded filename* value wins when both are given. Quotes are trimmed, so
        // "\"report.pdf\"" becomes report.pdf.
        return (disposition.FileNameStar ?? disposition.FileName)?.Trim('"');
    }
}
