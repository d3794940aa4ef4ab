/*
 * Runs the update check through services registered as the program registers them, against JSON
 * files from the output's UpdateFeed folder. An HttpListener serves those files on a free loopback
 * port. Each test builds its own provider with a feed address and a running version in
 * configuration, and UpdateOffer.CheckNowAsync answers whether an update is available. The channel
 * comes from the saved app settings, so saving Beta through the dispatcher lets the same offer see
 * the beta entry on its next check. An address with no listener shows that an unreachable feed
 * ends as up to date.
 */
using System.Net;
using System.Net.Sockets;
using BriroTor.Application.DependencyInjection;
using BriroTor.Application.Settings;
using BriroTor.Application.Updates;
using BriroTor.Contracts.Settings;
using BriroTor.Infrastructure.DependencyInjection;
using BriroTor.Infrastructure.Settings;
using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Desktop.DependencyInjection;
using Jalronor.Sdk.Desktop.Updates;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace BriroTor.Tests;

/// <summary>
/// The update check as the program registers it, against the feed stand-in in stubs/UpdateFeed served on loopback.
/// </summary>
public sealed class UpdateTests : IDisposable
{
    /// <summary>
    /// Started in the constructor and closed in Dispose; closing it also ends the ServeAsync loop.
    /// </summary>
    private readonly HttpListener _feed = new();
    private readonly string _address;

    public UpdateTests()
    {
        _address = $"http://127.0.0.1:{FreePort()}/";
        _feed.Prefixes.Add(_address);
        _feed.Start();
        // Runs in the background for the test's lifetime; its task is not awaited.
        _ = ServeAsync();
    }

    [Fact]
    public async Task A_newer_stable_version_is_offered_with_its_notes_and_the_running_one_offers_nothing()
    {
        // Running 1.0.0 while the feed holds a stable 1.1.0, so an update must be found.
        await using var older = Program(_address, "1.0.0");
        var check = await older.GetRequiredService<UpdateOffer>().CheckNowAsync(CancellationToken.None);

        Assert.Equal(UpdateCheckOutcome.Available, check.Outcome);
        Assert.Equal("1.1.0", check.Update!.Version);
        Assert.StartsWith("Stable release 1.1.0", check.Update.Notes);
        // The offer keeps the update it found, so Offered matches the result of the check.
        Assert.Equal("1.1.0", older.GetRequiredService<UpdateOffer>().Offered?.Update.Version);

        // A second provider that runs the offered version sees nothing newer on the stable
        // channel.
        await using var running = Program(_address, "1.1.0");
        Assert.Equal(UpdateCheckOutcome.UpToDate, (await running.GetRequiredService<UpdateOffer>().CheckNowAsync(CancellationToken.None)).Outcome);
    }

    [Fact]
    public async Task The_beta_entry_is_seen_only_once_the_settings_choose_beta()
    {
        await using var program = Program(_address, "1.1.0");
        var offer = program.GetRequiredService<UpdateOffer>();

        // Before the settings change, the beta entry is not offered to 1.1.0.
        Assert.Equal(UpdateCheckOutcome.UpToDate, (await offer.CheckNowAsync(CancellationToken.None)).Outcome);

        // The dispatcher is taken from a scope because ValidateScopes refuses scoped services from
        // the root provider.
        await using (var scope = program.CreateAsyncScope())
        {
            // with copies the current settings and changes only the channel.
            var settings = program.GetRequiredService<AppSettingsState>().Current;
            await scope.ServiceProvider.GetRequiredService<IDispatcher>()
                .SendAsync(new SaveAppSettings(settings with { UpdateChannel = UpdateChannelPreference.Beta }));
        }

        // The same offer instance checks again, so the channel is read from the settings for each
        // check.
        var check = await offer.CheckNowAsync(CancellationToken.None);
        Assert.Equal(UpdateCheckOutcome.Available, check.Outcome);
        Assert.Equal("1.2.0-beta.1", check.Update!.Version);
    }

    [Fact]
    public async Task An_unreachable_feed_offers_nothing()
    {
        // A fresh free port where nothing listens, so the request is refused.
        await using var program = Program($"http://127.0.0.1:{FreePort()}/", "1.0.0");
        var offer = program.GetRequiredService<UpdateOffer>();

        // ManifestDesktopUpdates logs a feed it cannot reach and answers no update.
        Assert.Equal(UpdateCheckOutcome.UpToDate, (await offer.CheckNowAsync(CancellationToken.None)).Outcome);
        Assert.Null(offer.Offered);
    }

    public void Dispose() => _feed.Close();

    // The services as MauiProgram registers them for the update check, on the desktop preview machine.
    private static ServiceProvider Program(string feed, string running)
    {
        // Only the feed address and the running version come from configuration.
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["DesktopUpdates:Feed"] = feed,
                ["DesktopUpdates:CurrentVersion"] = running,
            })
            .Build();
        var services = new ServiceCollection().AddSingleton<IConfiguration>(configuration).AddLogging();

        services.AddDesktopPreviewMachine("BriroTor");
        services.AddGarvotecApplication().AddGarvotecUpdates().AddGarvotecInfrastructure();
        // The settings-backed channel source is registered before the update services, beside them
        // in the same collection.
        services.AddSingleton<IDesktopUpdateChannelSource, SettingsUpdateChannelSource>().AddDesktopUpdates(configuration);

        // ValidateOnBuild makes a missing registration fail here, when the provider is built,
        // rather than at the first resolve.
        return services.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true, ValidateScopes = true });
    }

    private async Task ServeAsync()
    {
        // The feed files are copied into the test output under this folder.
        var root = Path.Combine(AppContext.BaseDirectory, "UpdateFeed");

        while (_feed.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once Dispose closes the listener, and the filter then ends
            // the loop quietly; while the listener is still open, the exception propagates.
            try { context = await _feed.GetContextAsync(); }
            catch (Exception) when (!_feed.IsListening) { return; }

            // The URL path maps onto the folder, for example "/a/b.json" to UpdateFeed/a/b.json.
            var file = Path.Combine(root, context.Request.Url!.AbsolutePath.TrimStart('/'));
            if (File.Exists(file))
            {
                context.Response.ContentType = "application/json";
                await using var body = File.OpenRead(file);
                await body.CopyToAsync(context.Response.OutputStream);
            }
            else
            {
                // A missing file answers 404 with an empty body.
                context.Response.StatusCode = 404;
            }

            // Closing sends the response; without it the client would wait.
            context.Response.Close();
        }
    }

    private static int FreePort()
    {
        // Port 0 lets the system choose. The probe stops at the end of the method, so the port is
        // free again for the caller.
        using var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        return ((IPEndPoint)probe.LocalEndpoint).Port;
    }
}
