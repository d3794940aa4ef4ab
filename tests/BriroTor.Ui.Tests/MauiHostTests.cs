using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Maui;

namespace BriroTor.Ui.Tests;

/// <summary>
/// The program as Program.Main starts it, in the Mac Catalyst stand-in, with its web view serving on 127.0.0.1.
/// </summary>
[Collection(nameof(MauiHostTests))]
public sealed class MauiHostTests
{
    [Fact]
    public async Task The_program_starts_with_its_validated_container_and_serves_its_host_page()
    {
        var home = Directory.CreateTempSubdirectory("brirotor-host-").FullName;
        var port = FreePort();
        Environment.SetEnvironmentVariable("MACCATALYST_HOME", home);
        Environment.SetEnvironmentVariable("BLAZOR_WEBVIEW_PORT", port.ToString());
        // The static assets are found beside the entry assembly, as when the program runs; other
        // tests read the test host's again once the page is served.
        var entry = Assembly.GetEntryAssembly();
        Assembly.SetEntryAssembly(typeof(Maui.Program).Assembly);
        Exception? failed = null;
        var main = new Thread(() =>
        {
            try
            {
                Maui.Program.Main([]);
            }
            catch (Exception error)
            {
                failed = error;
            }
        });
        main.Start();
        try
        {
            using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };
            var page = await PageAsync(http, () => failed);

            Assert.Contains("<div id=\"app\">", page);
            Assert.Contains("window.external", page);
            Assert.Equal(HttpStatusCode.OK, (await http.GetAsync("_framework/blazor.webview.js")).StatusCode);
        }
        finally
        {
            Assembly.SetEntryAssembly(entry);
            if (failed is null && IPlatformApplication.Current?.Application is Microsoft.Maui.Controls.Application app)
                app.Dispatcher.Dispatch(app.Quit);
            main.Join();
            Directory.Delete(home, recursive: true);
        }
    }

    // The page answers once the window is open; until then the port refuses. A launch that
    // throws fails the test with its error.
    private static async Task<string> PageAsync(HttpClient http, Func<Exception?> failed)
    {
        for (var tries = 0; ; tries++)
        {
            try
            {
                return await http.GetStringAsync("/");
            }
            catch (HttpRequestException) when (tries < 100)
            {
                if (failed() is { } error)
                    throw new InvalidOperationException("The program did not start.", error);
                await Task.Delay(200);
            }
        }
    }

    private static int FreePort()
    {
        using var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        return ((IPEndPoint)free.LocalEndpoint).Port;
    }
}

/// <summary>
/// The program's host changes the process's entry assembly for a while: nothing runs beside it.
/// </summary>
[CollectionDefinition(nameof(MauiHostTests), DisableParallelization = true)]
public sealed class MauiHostCollection;
