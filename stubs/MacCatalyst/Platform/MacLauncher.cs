// Stands in for MAUI Essentials' Launcher on Mac Catalyst: instead of opening an address or file, it prints it.
using Microsoft.Maui.ApplicationModel;

namespace Microsoft.MacCatalyst.Platform;

internal sealed class MacLauncher : ILauncher
{
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(uri.IsAbsoluteUri);

    public Task<bool> OpenAsync(Uri uri)
    {
        if (!uri.IsAbsoluteUri)
            return Task.FromResult(false);
        Console.WriteLine($"Launcher: open {uri.AbsoluteUri}");
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        Console.WriteLine($"Launcher: open {request.File?.FullPath}");
        return Task.FromResult(true);
    }

    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}
