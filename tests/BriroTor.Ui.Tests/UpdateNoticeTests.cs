/*
 * Serves files from an UpdateFeed folder beside the test binaries on a loopback HttpListener at a
 * free port, and points the program's update feed at that address. The update notice is then
 * driven with a fake clock. The port is chosen once in the public constructor, so the same address
 * configures the base context and becomes the listener prefix. The serving loop runs unawaited for
 * the object's lifetime and ends when Dispose closes the listener. The lower current version and
 * the fake TimeProvider are registered after the base constructor has added its own services.
 */
using System.Net;
using System.Net.Sockets;
using BriroTor.Application.Updates;
using BriroTor.Ui.Components.Settings;
using Jalronor.Sdk.Desktop;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Time.Testing;

namespace BriroTor.Ui.Tests;

/// <summary>
/// The offered update over the screens, from the periodic check against the feed stand-in in stubs/UpdateFeed served on loopback.
/// </summary>
public sealed class UpdateNoticeTests : ProgramContext
{
    private readonly HttpListener _feed = new();
    private readonly FakeTimeProvider _time = new();

    /// <summary>
    /// The port is resolved once and the built address is handed on, so the base context and the
    /// listener use the same URL.
    /// </summary>
    public UpdateNoticeTests() : this($"http://127.0.0.1:{FreePort()}/") { }

    private UpdateNoticeTests(string feed) : base(feed: feed)
    {
        _feed.Prefixes.Add(feed);
        _feed.Start();
        _ = ServeAsync();

        // Running a version older than the feed's stable 1.1.0, on a clock the test moves.
        Services.Configure<DesktopUpdatesOptions>(options => options.CurrentVersion = "1.0.0");
        Services.AddSingleton<TimeProvider>(_time);
    }

    [Fact]
    public async Task Once_shown_the_periodic_check_offers_the_update_with_its_download_and_its_release_notes()
    {
        var notice = Render<UpdateNotice>();
        Assert.Empty(notice.FindAll(".notification"));

        // Nothing is offered until the fake clock passes the offer's check delay. The wait below
        // then allows up to ten real seconds for the fetch from the listener.
        _time.Advance(UpdateOffer.CheckDelay);

        notice.WaitForAssertion(() => Assert.Equal("Garvotec 1.1.0 is available", notice.Find(".notification-title").TextContent), TimeSpan.FromSeconds(10));
        Assert.Contains("Download", notice.Find(".notification-actions").TextContent);
        await notice.InvokeAsync(() => notice.FindAll("button.link").Single(link => link.TextContent == "Release notes").Click());

        // The dialog offers the banner's own action beside the notes.
        var dialog = notice.Find("section.dialog").TextContent;
        Assert.Contains("Stable release 1.1.0: connection folders keep their order", dialog);
        Assert.Contains("Download", dialog);

        await notice.InvokeAsync(() => notice.Find(".notification-close button").Click());
        Assert.Empty(notice.FindAll(".notification, .release-notes"));
    }

    /// <summary>
    /// Closing the listener ends ServeAsync: the pending GetContextAsync throws, and the exception
    /// filter returns because IsListening is now false.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        _feed.Close();
        base.Dispose(disposing);
    }

    private async Task ServeAsync()
    {
        var root = Path.Combine(AppContext.BaseDirectory, "UpdateFeed");

        while (_feed.IsListening)
        {
            HttpListenerContext context;
            try { context = await _feed.GetContextAsync(); }
            catch (Exception) when (!_feed.IsListening) { return; }

            // The request path, without its leading slash, is resolved under root. A file that
            // does not exist gets a 404 with no body.
            var file = Path.Combine(root, context.Request.Url!.AbsolutePath.TrimStart('/'));
            if (File.Exists(file))
            {
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(await File.ReadAllBytesAsync(file));
            }
            else context.Response.StatusCode = 404;

            context.Response.Close();
        }
    }

    /// <summary>
    /// Binding port 0 lets the system pick a free loopback port. The probe is released on return,
    /// so the port is only free at that moment.
    /// </summary>
    private static int FreePort()
    {
        using var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        return ((IPEndPoint)probe.LocalEndpoint).Port;
    }
}
