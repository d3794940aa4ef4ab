// Stands in for MAUI's Mac Catalyst dispatcher provider: only the main thread has a dispatcher.
using Microsoft.Maui.Dispatching;

namespace Microsoft.MacCatalyst.Platform;

internal sealed class MainThreadDispatcherProvider : IDispatcherProvider
{
    private readonly MainRunLoop _loop;
    private readonly IDispatcher _main;

    public MainThreadDispatcherProvider(MainRunLoop loop)
    {
        _loop = loop;
        _main = new MainThreadDispatcher(loop);
    }

    public IDispatcher? GetForCurrentThread() => _loop.IsMainThread ? _main : null;
}
