// Stands in for MAUI's Mac Catalyst dispatcher timer: ticks on the main run loop.
using Microsoft.Maui.Dispatching;

namespace Microsoft.MacCatalyst.Platform;

internal sealed class MainThreadDispatcherTimer : IDispatcherTimer
{
    private readonly MainRunLoop _loop;
    private Timer? _timer;

    public MainThreadDispatcherTimer(MainRunLoop loop)
    {
        _loop = loop;
    }

    public TimeSpan Interval { get; set; }

    public bool IsRepeating { get; set; } = true;

    public bool IsRunning => _timer is not null;

    public event EventHandler? Tick;

    public void Start()
    {
        if (IsRunning)
            return;
        _timer = new Timer(_ => _loop.Post(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        _timer?.Dispose();
        _timer = null;
    }

    // A tick posted before Stop is dropped when it reaches the main thread after it.
    private void OnTick()
    {
        if (!IsRunning)
            return;
        if (!IsRepeating)
            Stop();
        Tick?.Invoke(this, EventArgs.Empty);
    }
}
