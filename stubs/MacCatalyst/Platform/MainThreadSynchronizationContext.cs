// Stands in for the main thread's synchronization context of Mac Catalyst: an await on the main thread resumes there.
namespace Microsoft.MacCatalyst.Platform;

internal sealed class MainThreadSynchronizationContext : SynchronizationContext
{
    private readonly MainRunLoop _loop;

    public MainThreadSynchronizationContext(MainRunLoop loop)
    {
        _loop = loop;
    }

    public override void Post(SendOrPostCallback d, object? state) => _loop.Post(() => d(state));

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (_loop.IsMainThread)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        _loop.Post(() =>
        {
            try
            {
                d(state);
            }
            finally
            {
                done.Set();
            }
        });
        done.Wait();
    }

    public override SynchronizationContext CreateCopy() => this;
}
