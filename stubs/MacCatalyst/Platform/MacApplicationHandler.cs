// Stands in for MAUI's ApplicationHandler on Mac Catalyst: connects the app to its delegate; Application.Quit stops the main run loop.
using Microsoft.Maui;
using Microsoft.Maui.Handlers;

namespace Microsoft.MacCatalyst.Platform;

internal sealed class MacApplicationHandler : ElementHandler<IApplication, MauiUIApplicationDelegate>
{
    // The command Application.Quit invokes.
    private static readonly CommandMapper<IApplication, MacApplicationHandler> Commands = new()
    {
        ["Terminate"] = (handler, _, _) => handler._loop.Stop(),
    };

    private readonly MauiUIApplicationDelegate _delegate;
    private readonly MainRunLoop _loop;

    public MacApplicationHandler(MauiUIApplicationDelegate appDelegate, MainRunLoop loop)
        : base(new PropertyMapper<IApplication, MacApplicationHandler>(), Commands)
    {
        _delegate = appDelegate;
        _loop = loop;
    }

    protected override MauiUIApplicationDelegate CreatePlatformElement() => _delegate;
}
