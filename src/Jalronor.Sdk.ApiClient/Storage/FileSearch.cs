namespace Jalronor.Sdk.ApiClient.Storage;

/// <summary>
/// What <see cref="IStorageClient.ListAsync(FileSearch,CancellationToken)">reading the
/// caller's files</see> is searched with: one value that holds every narrowing at once.
/// </summary>
/// <remarks>
/// A type rather than positional defaults, so a search that narrows nothing is spelled
/// <see cref="Mine"/> instead of a row of nulls.
/// </remarks>
public sealed record FileSearch
{
    /// <summary>The search that has no narrowing to make.</summary>
    public static FileSearch Mine => new();

    /// <summary>Who uploaded every returned file.</summary>
    public Guid? Owner { get; init; }

    /// <summary>What every returned file is labelled with; empty to narrow by no tag.</summary>
    public IReadOnlyList<string> Tags { get; init; } = [];

    /// <summary>The page to return; absent to leave it to the server.</summary>
    public int? Page { get; init; }

    /// <summary>How many files a page holds; absent to leave it to the server.</summary>
    public int? Size { get; init; }
}
