// Stands in for MAUI Essentials' FileSystem on Mac Catalyst: the app's Library folders, under a root from the setting MACCATALYST_HOME.
using Microsoft.Maui.Storage;

namespace Microsoft.MacCatalyst.Platform;

internal sealed class MacFileSystem : IFileSystem
{
    /// <summary>
    /// The app's home: MACCATALYST_HOME, else a folder of the package under the user's local data.
    /// </summary>
    public MacFileSystem(string packageName)
    {
        var home = Environment.GetEnvironmentVariable("MACCATALYST_HOME");
        Home = Path.GetFullPath(string.IsNullOrEmpty(home)
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "MacCatalyst", packageName)
            : home);
        AppDataDirectory = Directory.CreateDirectory(Path.Combine(Home, "Library")).FullName;
        CacheDirectory = Directory.CreateDirectory(Path.Combine(AppDataDirectory, "Caches")).FullName;
    }

    public string Home { get; }

    public string AppDataDirectory { get; }

    public string CacheDirectory { get; }

    // The app's package is the folder it runs from.
    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}
