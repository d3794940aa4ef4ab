using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Confluent.Kafka;
using CommunityToolkit.Maui;
using Jalronor.Sdk.ApiClient.DependencyInjection;
using Jalronor.Sdk.Desktop.DependencyInjection;
using Jalronor.Sdk.Desktop.Maui.DependencyInjection;
using Jalronor.Sdk.Desktop.Maui.Storage;
using Jalronor.Sdk.Desktop.Updates;
using Jalronor.Sdk.Localization.DependencyInjection;
using BriroTor.Application.DependencyInjection;
using BriroTor.Infrastructure.DependencyInjection;
using BriroTor.Infrastructure.Settings;
using BriroTor.Ui.DependencyInjection;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;

namespace BriroTor.Maui;

public static class MauiProgram
{
    // The settings, embedded in the assembly.
    private const string TheSettings = $"{nameof(BriroTor)}.Maui.appsettings.json";
    // The settings for production.
    private const string TheSettingsOfProduction = $"{nameof(BriroTor)}.Maui.appsettings.Production.json";

    /// <summary>
    /// The native library loads before anything else, so any Kafka client built later finds it
    /// ready.
    /// </summary>
    public static MauiApp CreateMauiApp()
    {
#if MACCATALYST
        // The client of Kafka looks for its native library at any other place but next to the code running.
        // Elsewhere the package's own loader finds librdkafka.
        NativeClientOfKafka.Load();
#endif

        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>().UseMauiCommunityToolkit();

        Read(builder.Configuration, TheSettings);
        // The production file is added after the base one, so its values override those with the
        // same key.
        Read(builder.Configuration, TheSettingsOfProduction);

        // The app knows the version running. Its side does not decide on its own what running means.
        builder.Configuration.AddInMemoryCollection(
            new Dictionary<string, string?> { ["DesktopUpdates:CurrentVersion"] = VersionRunning() });

        // A desktop app keeps its service provider for the whole life of the process,
        // so it can know now which part replaces an interface and what it needs.
        builder.ConfigureContainer(
            new DefaultServiceProviderFactory(new ServiceProviderOptions
            {
                ValidateScopes = true,
                ValidateOnBuild = true,
            }));

        builder.Services.AddMauiBlazorWebView();
        builder.Services.AddDesktopMauiMachine(MacCatalystAppDataFolder.ApplicationSupport);
        builder.Services.AddGarvotecApplication().AddGarvotecUpdates().AddGarvotecInfrastructure()
            .AddJalronorLocalization().AddJalronorStoredCulture().AddGarvotecUi();
        builder.Services.AddSingleton<IDesktopUpdateChannelSource, SettingsUpdateChannelSource>().AddDesktopUpdates(builder.Configuration);
        builder.Services.AddGarvotecAccount(builder.Configuration,
            s => s.AddSecretApiSessionStore("brirotor.session"));

        builder.ConfigureLifecycleEvents(events =>
        {
        });

        // With ValidateOnBuild, Build throws here if any registration cannot be constructed.
        var app = builder.Build();

        // Any part that cannot replace an interface holds back the whole app at the launch.
        app.Services.GetRequiredService<IStartupValidator>().Validate();

        // The language is chosen before the screens are drawn, since the culture is static.
        Task.Run(() => app.Services.UseJalronorCultureAsync().AsTask()).GetAwaiter().GetResult();

        return app;
    }

    /// <summary>
    /// Resource names carry the root namespace, as in BriroTor.Maui.appsettings.json; a missing
    /// file stops the launch.
    /// </summary>
    private static void Read(IConfigurationBuilder configuration, string name)
    {
        using var stream = typeof(MauiProgram).Assembly.GetManifestResourceStream(name)
            ?? throw new InvalidOperationException($"The settings '{name}' are not embedded in the app.");

        // The stream is disposed when this method returns, so it must be read as soon as the
        // source is added.
        configuration.AddJsonStream(stream);
    }

    // The version running, without the revision.
    private static string VersionRunning()
    {
        var version = AppInfo.Current.Version;
        return string.Create(CultureInfo.InvariantCulture, $"{version.Major}.{Math.Max(version.Minor, 0)}.{Math.Max(version.Build, 0)}");
    }
}
