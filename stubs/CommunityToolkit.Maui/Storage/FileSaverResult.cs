// Stands in for CommunityToolkit.Maui.Storage.FileSaverResult: where a file was saved, or why it was not.
using System.Diagnostics.CodeAnalysis;

namespace CommunityToolkit.Maui.Storage;

public sealed record FileSaverResult(string? FilePath, Exception? Exception)
{
    [MemberNotNullWhen(true, nameof(FilePath))]
    [MemberNotNullWhen(false, nameof(Exception))]
    public bool IsSuccessful => Exception is null;
}
