// Stands in for the part of MAUI's Mac Catalyst build that gives MAUI Essentials their platform implementations.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;

namespace Microsoft.MacCatalyst.Platform;

/// <summary>
/// Fills the Essentials' internal hooks, which on plain net10.0 are left empty and throw.
/// </summary>
internal static class Essentials
{
    public static void Fill(MainRunLoop loop)
    {
        var appInfo = new MacAppInfo();
        var files = new MacFileSystem(appInfo.PackageName);
        Hook(typeof(AppInfo), "SetCurrent", appInfo);
        Hook(typeof(FileSystem), "SetCurrent", files);
        Hook(typeof(SecureStorage), "SetDefault", new MacSecureStorage(files.Home));
        Hook(typeof(Launcher), "SetDefault", new MacLauncher());
        Hook(typeof(FilePicker), "SetDefault", new MacFilePicker());
        Hook(typeof(MainThread), "SetCustomImplementation", new Func<bool>(() => loop.IsMainThread), new Action<Action>(action => loop.Post(action)));
        DispatcherProvider.SetCurrent(new MainThreadDispatcherProvider(loop));
    }

    private static void Hook(Type essential, string name, params object[] implementation)
    {
        var hook = essential.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)
            ?? throw new MissingMethodException(essential.FullName, name);
        hook.Invoke(null, implementation);
    }
}
