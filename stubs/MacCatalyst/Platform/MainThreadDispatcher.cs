// Stands in for MAUI's Mac Catalyst dispatcher: runs work on the main run loop.
using Microsoft.Maui.Dispatching;

namespace Microsoft.MacCatalyst.Platform;

internal sealed class MainThreadDispatcher : IDispatcher
{
    private readonly MainRunLoop _loop;

    public MainThreadDispatcher(MainRunLoop loop)
    {
        _loop = loop;
    }

    public bool IsDispatchRequired => !_loop.IsMainThread;

    public bool Dispatch(Action action) => _loop.Post(action);

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => _loop.Post(action), TaskScheduler.Default);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new MainThreadDispatcherTimer(_loop);
}
