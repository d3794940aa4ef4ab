using System.IO;
using System.Net.Http;

namespace Jalronor.Sdk.ApiClient.Storage;

/// <summary>
/// A file's bytes, read back from the service as one stream.
/// </summary>
/// <remarks>
/// <para>
/// The answer still holds its connection open for as long as the stream has bytes to
/// deliver, so it is disposed through this type; disposing this instance closes both
/// the <see cref="Content"/> stream and the answer.
/// </para>
/// <para>
/// Lives in this library rather than in a contract: it carries the live
/// <see cref="HttpResponseMessage"/> back.
/// </para>
/// </remarks>
public sealed class StoredFileContent : IAsyncDisposable
{
    /// <summary>
    /// Only disposal is needed from the answer, so it is held as IDisposable.
    /// </summary>
    private readonly IDisposable _answer;

    internal StoredFileContent(Stream content, IDisposable answer)
    {
        // Both are required: disposal later relies on each being present.
        ArgumentNullException.ThrowIfNull(content);
        ArgumentNullException.ThrowIfNull(answer);

        Content = content;
        _answer = answer;
    }

    /// <summary>The file's bytes.</summary>
    public Stream Content { get; }

    /// <summary>The media type the bytes were stored and are served under, if the service said.</summary>
    public string? ContentType { get; init; }

    /// <summary>The name the bytes are proposed to be saved under, if the service proposed one.</summary>
    public string? FileName { get; init; }

    /// <summary>How many bytes <see cref="Content"/> holds, if the service said.</summary>
    public long? SizeInBytes { get; init; }

    /// <summary>
    /// Closes the stream and the answer behind it.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // The stream is closed before the answer it was read from.
        await Content.DisposeAsync().ConfigureAwait(false);
        _answer.Dispose();
    }
}
