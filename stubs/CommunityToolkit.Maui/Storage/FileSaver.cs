// Stands in for CommunityToolkit.Maui.Storage.FileSaver: instead of asking the user, it saves into the folder the setting MAUI_TOOLKIT_SAVE_FOLDER names; without it the save is cancelled.
namespace CommunityToolkit.Maui.Storage;

public sealed class FileSaver : IFileSaver
{
    public static IFileSaver Default { get; } = new FileSaver();

    public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default)
    {
        var folder = Environment.GetEnvironmentVariable("MAUI_TOOLKIT_SAVE_FOLDER");
        if (string.IsNullOrEmpty(folder))
            return new FileSaverResult(null, new FileSaveException("No folder was chosen to save the file in."));

        var path = Path.Combine(Directory.CreateDirectory(folder).FullName, Path.GetFileName(fileName));
        try
        {
            // The chosen file is replaced, as when the user confirms replacing it.
            await using var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 4096, useAsync: true);
            await stream.CopyToAsync(file, cancellationToken);
        }
        catch (IOException error)
        {
            return new FileSaverResult(null, error);
        }
        return new FileSaverResult(path, null);
    }
}
