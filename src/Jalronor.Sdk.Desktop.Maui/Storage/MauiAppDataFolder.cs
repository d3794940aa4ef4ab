using System;
using System.IO;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace Jalronor.Sdk.Desktop.Maui.Storage;

public sealed class MauiAppDataFolder : IAppDataFolder
{
    public MauiAppDataFolder(MacCatalystAppDataFolder onMacCatalyst = MacCatalystAppDataFolder.AsGiven)
    {
        // Rejects casts of undefined integers, so only the two named folders reach the path
        // choice.
        if (!Enum.IsDefined(onMacCatalyst))
            throw new ArgumentOutOfRangeException(nameof(onMacCatalyst), onMacCatalyst, "Not a folder of data of macOS.");

        // Creates the folder up front (existing ones are kept), so Path always names a directory
        // that exists.
        Path = Directory.CreateDirectory(OfTheApp(FileSystem.Current.AppDataDirectory, onMacCatalyst)).FullName;
    }

    public string Path { get; }

    /// <summary>
    /// ApplicationSupport nests the package name under "Application Support" so apps sharing the
    /// system folder don't collide.
    /// </summary>
    private static string OfTheApp(string system, MacCatalystAppDataFolder onMacCatalyst) =>
#if MACCATALYST
        onMacCatalyst == MacCatalystAppDataFolder.ApplicationSupport
            ? System.IO.Path.Combine(system, "Application Support", AppInfo.Current.PackageName)
            : system;
#else
        system;
#endif
}
