// Stands in for CommunityToolkit.Maui.Storage.FileSaveException: the file was not saved, e.g. the user cancelled.
namespace CommunityToolkit.Maui.Storage;

public sealed class FileSaveException : Exception
{
    public FileSaveException(string message)
        : base(message)
    {
    }
}
