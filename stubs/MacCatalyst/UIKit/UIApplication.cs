// Stands in for UIKit.UIApplication of Mac Catalyst: the start of the app and its main run loop.
using System.Runtime.InteropServices;
using Microsoft.MacCatalyst.Platform;
using Microsoft.Maui;
using ObjCRuntime;

namespace UIKit;

public static class UIApplication
{
    /// <summary>
    /// Starts the app on this thread: gives MAUI Essentials the platform, creates the delegate,
    /// lets it launch the app and runs the main run loop until the app quits or the process is
    /// interrupted (Ctrl+C, SIGTERM); then the window is destroyed and the app disposed.
    /// </summary>
    public static void Main(string[] args, Type? principalClass, Type? delegateClass)
    {
        ArgumentNullException.ThrowIfNull(delegateClass);
        if (principalClass is not null)
            throw new NotSupportedException($"Only the default UIApplication runs here, not '{new Class(principalClass).Name}'.");

        var loop = new MainRunLoop();
        SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext(loop));
        Essentials.Fill(loop);

        var appDelegate = Activator.CreateInstance(delegateClass) as MauiUIApplicationDelegate
            ?? throw new InvalidOperationException($"The class '{new Class(delegateClass).Name}' is not an application delegate.");

        using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop);
        using var termination = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop);

        appDelegate.FinishLaunching(loop);
        loop.Run();
        appDelegate.Terminate();

        void Stop(PosixSignalContext signal)
        {
            signal.Cancel = true;
            loop.Stop();
        }
    }
}
