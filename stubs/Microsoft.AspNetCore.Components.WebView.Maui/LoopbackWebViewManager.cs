// Stands in for the platform web view of Microsoft.AspNetCore.Components.WebView.Maui: the host page and its assets are served on 127.0.0.1 to a browser, and Blazor's messages go over a WebSocket.
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.FileProviders;
using Microsoft.JSInterop;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>
/// Serves one page at a time: a page that connects replaces the one before it, which is gone from then on.
/// </summary>
internal sealed class LoopbackWebViewManager : WebViewManager
{
    private const string SocketPath = "/_webview/socket";

    // A call into the page's script, as Blazor's web view writes it, and the first call of a page's components:
    // their renderer's, made as the page is attached, that connects it to the page's script.
    private const string BeginInvokeJS = "__bwv:[\"BeginInvokeJS\"";
    private const string AttachRenderer = "\"Blazor._internal.attachWebRendererInterop\"";

    // Gives blazor.webview.js the window.external it talks through, over the WebSocket.
    private const string Bridge = """
        <script>
        (() => {
            const socket = new WebSocket(`ws://${location.host}/_webview/socket`);
            const waiting = [];
            const listeners = [];
            socket.onopen = () => waiting.splice(0).forEach(message => socket.send(message));
            socket.onmessage = event => listeners.forEach(listener => listener(event.data));
            window.external = {
                sendMessage: message => socket.readyState === WebSocket.OPEN ? socket.send(message) : waiting.push(message),
                receiveMessage: listener => listeners.push(listener),
            };
        })();
        </script>
        """;

    private readonly Uri _appBaseUri;
    private readonly HttpListener _listener = new();
    private readonly Lock _pages = new();
    // The page the messages go to, and the page that connected after it and has yet to be attached.
    private Page? _page;
    private Page? _next;

    public LoopbackWebViewManager(IServiceProvider services, Dispatcher dispatcher, Uri appBaseUri, IFileProvider files, JSComponentConfigurationStore jsComponents, string hostPage)
        : base(services, dispatcher, appBaseUri, files, jsComponents, hostPage)
    {
        _appBaseUri = appBaseUri;
        _listener.Prefixes.Add(appBaseUri.AbsoluteUri);
        _listener.Prefixes.Add($"http://localhost:{appBaseUri.Port}/");
        _listener.Start();
        _ = ServeAsync();
    }

    /// <summary>
    /// There is no browser to steer, so the address to open is printed.
    /// </summary>
    protected override void NavigateCore(Uri absoluteUri) => Console.WriteLine($"BlazorWebView: {absoluteUri.AbsoluteUri}");

    /// <summary>
    /// A page that connected takes the messages from the first call of its components on, which comes once
    /// the components of the page before it are disposed. A call into the script of a page that is gone ends
    /// at once as disconnected, as in a browser that went away; other messages for it are dropped.
    /// </summary>
    protected override void SendMessage(string message)
    {
        var call = message.StartsWith(BeginInvokeJS, StringComparison.Ordinal);
        Page? page;
        lock (_pages)
        {
            if (_next is not null && call && message.Contains(AttachRenderer, StringComparison.Ordinal))
                (_page, _next) = (_next, null);
            page = _page;
        }
        if (page?.Outbox.Writer.TryWrite(message) != true && call)
            throw new JSDisconnectedException("The page is gone: its script can no longer be called.");
    }

    // The page goes first, so the components' disposal does not wait on its script.
    protected override async ValueTask DisposeAsyncCore()
    {
        _listener.Close();
        lock (_pages)
        {
            _page?.Close();
            _next?.Close();
        }
        await base.DisposeAsyncCore();
    }

    private async Task ServeAsync()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception error) when (error is HttpListenerException or ObjectDisposedException)
            {
                return;
            }

            if (context.Request.IsWebSocketRequest && context.Request.Url!.AbsolutePath == SocketPath)
                _ = ConnectAsync(context);
            else
                _ = Task.Run(() => Answer(context));
        }
    }

    // Paths with no extension fall back to the host page, so Blazor's routes load it.
    private void Answer(HttpListenerContext context)
    {
        using var response = context.Response;
        var path = context.Request.Url!.AbsolutePath;
        if (!TryGetResponseContent(new Uri(_appBaseUri, path).AbsoluteUri, Path.GetExtension(path).Length == 0,
                out var status, out var statusMessage, out var content, out var headers))
        {
            response.StatusCode = (int)HttpStatusCode.NotFound;
            return;
        }

        response.StatusCode = status;
        response.StatusDescription = statusMessage;
        foreach (var (name, value) in headers)
        {
            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                response.ContentType = value;
            else if (!name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                response.Headers[name] = value;
        }

        using (content)
        {
            if (response.ContentType?.StartsWith("text/html", StringComparison.OrdinalIgnoreCase) == true)
                response.OutputStream.Write(WithBridge(content));
            else
                content.CopyTo(response.OutputStream);
        }
    }

    private static byte[] WithBridge(Stream page)
    {
        var html = new StreamReader(page, Encoding.UTF8).ReadToEnd();
        var head = html.IndexOf("</head>", StringComparison.OrdinalIgnoreCase);
        return Encoding.UTF8.GetBytes(head < 0 ? Bridge + html : html.Insert(head, Bridge));
    }

    private async Task ConnectAsync(HttpListenerContext context)
    {
        var page = new Page((await context.AcceptWebSocketAsync(subProtocol: null)).WebSocket);
        lock (_pages)
        {
            _page?.Close();
            _next?.Close();
            _next = page;
        }
        _ = page.SendAllAsync();

        var buffer = new byte[16 * 1024];
        var message = new MemoryStream();
        while (page.Socket.State == WebSocketState.Open)
        {
            WebSocketReceiveResult received;
            try
            {
                received = await page.Socket.ReceiveAsync(buffer, CancellationToken.None);
            }
            catch (WebSocketException)
            {
                break;
            }
            if (received.MessageType == WebSocketMessageType.Close)
                break;
            message.Write(buffer, 0, received.Count);
            if (!received.EndOfMessage)
                continue;

            var text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
            message.SetLength(0);
            _ = Dispatcher.InvokeAsync(() => MessageReceived(_appBaseUri, text));
        }
        page.Close();
    }

    /// <summary>
    /// A connected page: the messages for it are sent in order, one at a time.
    /// </summary>
    private sealed class Page(WebSocket socket)
    {
        public WebSocket Socket { get; } = socket;

        public Channel<string> Outbox { get; } = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });

        public async Task SendAllAsync()
        {
            try
            {
                await foreach (var message in Outbox.Reader.ReadAllAsync())
                    await Socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, endOfMessage: true, CancellationToken.None);
            }
            catch (WebSocketException)
            {
                // The page went away; what was left for it is dropped.
            }
        }

        public void Close()
        {
            Outbox.Writer.TryComplete();
            Socket.Abort();
        }
    }
}
