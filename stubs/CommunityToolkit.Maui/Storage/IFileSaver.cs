// Stands in for CommunityToolkit.Maui.Storage.IFileSaver: lets the user save a file where they choose.
namespace CommunityToolkit.Maui.Storage;

public interface IFileSaver
{
    /// <summary>
    /// Saves the stream's content under the file name in the place the user chooses; a result
    /// with a FileSaveException when the user chose none.
    /// </summary>
    Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
}
