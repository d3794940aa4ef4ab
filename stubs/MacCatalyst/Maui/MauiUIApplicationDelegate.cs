// Stands in for Microsoft.Maui's MauiUIApplicationDelegate on Mac Catalyst: builds the MAUI app and opens its window.
using Microsoft.MacCatalyst.Platform;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui;

/// <summary>
/// The application delegate of a MAUI app: UIApplication.Main creates it, it builds the app with
/// CreateMauiApp and opens the app's window, which lives until the main run loop stops.
/// </summary>
public abstract class MauiUIApplicationDelegate : IPlatformApplication
{
    private MauiApp? _app;
    private IApplication? _application;
    private IWindow? _window;

    public IServiceProvider Services => _app?.Services ?? throw new InvalidOperationException("The app has not finished launching.");

    public IApplication Application => _application ?? throw new InvalidOperationException("The app has not finished launching.");

    protected abstract MauiApp CreateMauiApp();

    internal void FinishLaunching(MainRunLoop loop)
    {
        IPlatformApplication.Current = this;
        _app = CreateMauiApp();
        _application = _app.Services.GetRequiredService<IApplication>();

        var context = new MauiContext(_app.Services);
        var handler = new MacApplicationHandler(this, loop);
        handler.SetMauiContext(context);
        _application.Handler = handler;

        _window = _application.CreateWindow(new ActivationState(context));
        _window.Created();
        _window.Activated();
    }

    internal void Terminate()
    {
        if (_window is not null)
        {
            _window.Deactivated();
            _window.Stopped();
            _window.Destroying();
        }
        _app?.Dispose();
        IPlatformApplication.Current = null;
    }
}
