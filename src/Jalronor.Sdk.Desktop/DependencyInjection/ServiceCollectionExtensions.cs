using Jalronor.Sdk.Composition;
using Jalronor.Sdk.Desktop.Files;
using Jalronor.Sdk.Desktop.Links;
using Jalronor.Sdk.Desktop.Preview;
using Jalronor.Sdk.Desktop.Storage;
using Jalronor.Sdk.Desktop.Updates;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace Jalronor.Sdk.Desktop.DependencyInjection;

/// <summary>  Registers the platform modules of the desktop host in a builder app.  </summary>
public static class ServiceCollectionExtensions
{
  /// <summary>
  ///   Registers how the host updates itself, with the options of the `DesktopUpdates` section of
  ///   the configuration.
  /// </summary>
  public static DesktopUpdatesBuilder AddDesktopUpdates(
    this IServiceCollection services,
    IConfiguration configuration)
  {
    ArgumentNullException.ThrowIfNull(services);
    ArgumentNullException.ThrowIfNull(configuration);

    IConfigurationSection section = configuration.GetSection("DesktopUpdates");
    // Read now to choose implementations below; a missing section gives the defaults. Later
    // configuration changes do not switch implementation.
    var options = section.Get<DesktopUpdatesOptions>() ?? new DesktopUpdatesOptions();
    
    // Invalid options are refused at the launch of the host, rather than when they are first used.
    services
      .AddOptions<DesktopUpdatesOptions>()
      .Bind(section)
      .ValidateOnStart();
    
    // TryAddEnumerable keeps repeated calls from registering the validator twice.
    services.TryAddEnumerable(
      ServiceDescriptor.Singleton<IValidateOptions<DesktopUpdatesOptions>, DesktopUpdatesOptionsValidator>());
    services.AddLogging();

    // TryAdd lets a channel source the app registered earlier stand.
    services.TryAddSingleton<IDesktopUpdateChannelSource, ConfiguredDesktopUpdateChannel>();

    // With no feed address no HTTP client is registered and checks go to NoDesktopUpdates.
    if (options.FeedAddress() == null)
      services.TryAddSingleton<IDesktopUpdates, NoDesktopUpdates>();
    else
    {
      services.AddHttpClient("Jalronor.Sdk.Desktop.Updates");
      services.TryAddSingleton<IDesktopUpdates, ManifestDesktopUpdates>();
    }

    return new DesktopUpdatesBuilder
    {
      Services = services,
      Options = options,
      Configuration = configuration,
    };
  }

  /// <summary>
  ///   Registers the modules a preview host brings: a temporary folder for the app's data, a store
  ///   that keeps the secrets in memory only, links opened by the shell, and the preview's file
  ///   dialogs, besides the machine's files and loopback.
  /// </summary>
  public static IServiceCollection AddDesktopPreviewMachine(this IServiceCollection services, string appName)
  {
    ArgumentNullException.ThrowIfNull(services);
    ArgumentException.ThrowIfNullOrWhiteSpace(appName);

    services.AddDesktopHostKind(DesktopHostKind.Preview);
    // Built on first resolve, not at registration.
    services.AddSingleton<IAppDataFolder>(_ => new TemporaryAppDataFolder(appName));
    services.AddSingleton<ISecretStore, InMemorySecretStore>();
    services.AddSingleton<IExternalLinks, ShellExternalLinks>();
    // Falls back to an empty configuration when the app registered none.
    services.AddSingleton<IFileDialogs>(provider =>
      new PreviewFileDialogs(
        provider.GetService<IConfiguration>() ?? new ConfigurationBuilder().Build(),
        provider.GetRequiredService<IAppDataFolder>()));
    services.AddDesktopMachineIo();
    return services;
  }
}
