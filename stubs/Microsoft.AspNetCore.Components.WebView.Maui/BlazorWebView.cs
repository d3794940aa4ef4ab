// Stands in for Microsoft.AspNetCore.Components.WebView.Maui.BlazorWebView: while its window lives, it serves its host page on 127.0.0.1 (port from the setting BLAZOR_WEBVIEW_PORT, else a free one) and renders its root components in the browser that opens it.
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.FileProviders;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>
/// Unlike MAUI's BlazorWebView, which renders its components in the platform's native web view
/// control, this stub starts a loopback HTTP server when its window is created. It prints the
/// address for a browser to open and disposes the server as the window is destroyed.
/// </summary>
public class BlazorWebView : View
{
    private Window? _window;
    private LoopbackWebViewManager? _manager;

    public BlazorWebView()
    {
        PropertyChanged += (_, changed) =>
        {
            if (changed.PropertyName == nameof(Window))
                Follow(Window);
        };
    }

    /// <summary>
    /// The host page, relative to the app's folder; its folder is the root of the static assets.
    /// </summary>
    public string? HostPage { get; set; }

    public IList<RootComponent> RootComponents { get; } = new List<RootComponent>();

    private void Follow(Window? window)
    {
        if (_window is not null)
        {
            _window.Created -= Start;
            _window.Destroying -= Stop;
        }
        _window = window;
        if (window is not null)
        {
            window.Created += Start;
            window.Destroying += Stop;
        }
    }

    private void Start(object? sender, EventArgs e)
    {
        var services = IPlatformApplication.Current?.Services
            ?? throw new InvalidOperationException("The web view starts only in a running app.");
        var hostPage = HostPage ?? throw new InvalidOperationException("The web view has no host page.");

        var contentRoot = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, Path.GetDirectoryName(hostPage) ?? ""));
        IFileProvider files = Directory.Exists(contentRoot) ? new PhysicalFileProvider(contentRoot) : new NullFileProvider();
        _manager = new LoopbackWebViewManager(services, new MauiDispatcher(Dispatcher), new Uri($"http://127.0.0.1:{Port()}/"),
            files, new JSComponentConfigurationStore(), Path.GetFileName(hostPage));

        foreach (var root in RootComponents)
        {
            _ = _manager.AddRootComponentAsync(
                root.ComponentType ?? throw new InvalidOperationException("A root component has no type."),
                root.Selector ?? throw new InvalidOperationException("A root component has no selector."),
                ParameterView.Empty);
        }
        _manager.Navigate("/");
    }

    private void Stop(object? sender, EventArgs e)
    {
        _manager?.DisposeAsync().AsTask().GetAwaiter().GetResult();
        _manager = null;
    }

    private static int Port()
    {
        if (int.TryParse(Environment.GetEnvironmentVariable("BLAZOR_WEBVIEW_PORT"), out var port))
            return port;
        using var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        return ((IPEndPoint)free.LocalEndpoint).Port;
    }
}
