// Stands in for the main run loop of Mac Catalyst (NSRunLoop.Main): the one thread the UI runs on.
using System.Threading.Channels;

namespace Microsoft.MacCatalyst.Platform;

/// <summary>
/// The thread that creates it is the main thread; Run works off what is posted to it, in order, on
/// that thread until Stop.
/// </summary>
internal sealed class MainRunLoop
{
    private readonly Channel<Action> _work = Channel.CreateUnbounded<Action>(new UnboundedChannelOptions { SingleReader = true });
    private readonly Thread _main = Thread.CurrentThread;

    public bool IsMainThread => Thread.CurrentThread == _main;

    /// <summary>
    /// False once the loop is stopped: the work is then never run.
    /// </summary>
    public bool Post(Action action) => _work.Writer.TryWrite(action);

    public void Run()
    {
        while (_work.Reader.WaitToReadAsync().AsTask().GetAwaiter().GetResult())
        {
            while (_work.Reader.TryRead(out var action))
                action();
        }
    }

    public void Stop() => _work.Writer.TryComplete();
}
