namespace Jalronor.Sdk.Storage.Contracts;

/// <summary>
/// One page of stored files, with the page number and page size it was cut at.
/// </summary>
public sealed record StoredFilesResponse
{
    /// <summary>
    /// Defaults to empty; an empty page still carries its Page and Size.
    /// </summary>
    public IReadOnlyList<StoredFileResponse> Files { get; init; } = Array.Empty<StoredFileResponse>();

    public required int Page { get; init; }

    public required int Size { get; init; }
}
