using BriroTor.Application.DependencyInjection;
using BriroTor.Infrastructure.DependencyInjection;
using BriroTor.Infrastructure.Settings;
using BriroTor.Ui.DependencyInjection;
using Jalronor.Sdk.ApiClient.DependencyInjection;
using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Desktop.DependencyInjection;
using Jalronor.Sdk.Desktop.Updates;
using Jalronor.Sdk.Localization.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace BriroTor.Ui.Tests;

/// <summary>
/// A bunit context holding the services as MauiProgram registers them, on the desktop preview machine in place of
/// the MAUI one, with the script calls answered loosely.
/// </summary>
public abstract class ProgramContext : BunitContext
{
    /// <summary>The version the program says it runs.</summary>
    public const string Running = "1.4.2";

    protected ProgramContext(string account = "http://127.0.0.1:1/", string? feed = null)
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ApiClient:BaseAddress"] = account,
            ["ApiClient:Resilience:RetryDelay"] = "00:00:00.010",
            ["Site:BaseAddress"] = "http://127.0.0.1/",
            ["DesktopUpdates:Feed"] = feed,
            ["DesktopUpdates:Channel"] = "Stable",
            ["DesktopUpdates:CurrentVersion"] = Running,
        }).Build();

        Services.AddSingleton<IConfiguration>(configuration);
        Services.AddDesktopPreviewMachine("BriroTor.Ui.Tests");
        Services.AddGarvotecApplication().AddGarvotecUpdates().AddGarvotecInfrastructure()
            .AddJalronorLocalization().AddJalronorStoredCulture().AddGarvotecUi();
        Services.AddSingleton<IDesktopUpdateChannelSource, SettingsUpdateChannelSource>().AddDesktopUpdates(configuration);
        Services.AddGarvotecAccount(configuration, s => s.AddSecretApiSessionStore("brirotor.session"));
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>The dispatcher the screens send through.</summary>
    protected IDispatcher Dispatcher => Services.GetRequiredService<IDispatcher>();
}
