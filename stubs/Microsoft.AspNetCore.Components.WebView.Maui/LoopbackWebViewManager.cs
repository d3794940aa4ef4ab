// Stands in for the platform web view of Microsoft.AspNetCore.Components.WebView.Maui: the host page and its assets are served on 127.0.0.1 to a browser, and Blazor's messages go over a WebSocket.
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.FileProviders;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>
/// Serves one page at a time: a page that connects replaces the one before it.
/// </summary>
internal sealed class LoopbackWebViewManager : WebViewManager
{
    private const string SocketPath = "/_webview/socket";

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
    private volatile Page? _page;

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

    protected override void SendMessage(string message) => _page?.Outbox.Writer.TryWrite(message);

    protected override async ValueTask DisposeAsyncCore()
    {
        _listener.Close();
        _page?.Close();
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
        Interlocked.Exchange(ref _page, page)?.Close();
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
