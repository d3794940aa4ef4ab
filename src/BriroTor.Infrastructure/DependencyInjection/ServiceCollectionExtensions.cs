/*
 * Wires the infrastructure into a host's container: a system clock, file-backed stores for
 * connections, window layout, sessions and app settings, a culture store, two connection
 * importers, the Kafka gateway and protocol services, and SSH tunnels. Every registration here
 * uses a TryAdd form, so a service the host registered beforehand is kept instead of replaced.
 */
using Jalronor.Sdk.Composition.Time;
using Jalronor.Sdk.Localization.Cultures;
using BriroTor.Application.About;
using BriroTor.Application.Clusters;
using BriroTor.Application.Connections;
using BriroTor.Application.Layout;
using BriroTor.Application.Sessions;
using BriroTor.Application.Settings;
using BriroTor.Infrastructure.Connections;
using BriroTor.Infrastructure.Connections.Imports;
using BriroTor.Infrastructure.Kafka;
using BriroTor.Infrastructure.Layout;
using BriroTor.Infrastructure.Protocol;
using BriroTor.Infrastructure.Sessions;
using BriroTor.Infrastructure.Settings;
using BriroTor.Infrastructure.Tunnels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace BriroTor.Infrastructure.DependencyInjection;

/// <summary>Registers the infrastructure's concrete, file-backed services on a host's service collection.</summary>
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddGarvotecInfrastructure(this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);

        // Registering the system clock as a TimeProvider lets a host or test put in its own clock
        // first, and that clock then wins.
        services.TryAddSingleton<TimeProvider>(StorableTimeProvider.System);

        services.TryAddSingleton<IConnectionRepository, ConnectionsFile>();

        services.TryAddSingleton<IConnectionExchange, ConnectionsExportFile>();

        // Makes IOptions of this type resolvable even when nothing configures it; consumers then
        // receive default values.
        services.AddOptions<KafConfigOptions>();
        // TryAddEnumerable skips only an identical service-and-implementation pair, so both
        // importers are kept and resolve together as IEnumerable of IConnectionImport.
        services.TryAddEnumerable(ServiceDescriptor.Singleton<IConnectionImport, ClientPropertiesImport>());
        services.TryAddEnumerable(ServiceDescriptor.Singleton<IConnectionImport, KafConfigImport>());

        services.TryAddSingleton<IWindowLayoutRepository, WindowLayoutFile>();

        services.TryAddSingleton<IConnectionSessionRepository, ConnectionSessionsFile>();

        services.TryAddSingleton<IAppSettingsRepository, AppSettingsFile>();

        services.TryAddSingleton<ICultureStore, SettingsCultureStore>();

        services.AddOptions<KafkaGatewayOptions>();
        services.TryAddSingleton<KafkaClusterGateway>();
        // The factory forwards the interface to the concrete singleton, so both resolve to one
        // shared gateway; mapping the interface to the class directly would build a second
        // instance.
        services.TryAddSingleton<IKafkaClusterGateway>(provider => provider.GetRequiredService<KafkaClusterGateway>());
        services.TryAddSingleton<KafkaProtocol>();
        services.TryAddSingleton<IKafkaProtocol>(provider => provider.GetRequiredService<KafkaProtocol>());
        services.TryAddSingleton<IKafkaClientInfo, KafkaClientInfo>();
        services.TryAddSingleton<IKafkaFeatures, KafkaFeatures>();

        services.AddOptions<SshTunnelOptions>();
        services.TryAddSingleton<ISshTunnels, SshTunnels>();

        // Returns the same collection so registrations can be chained.
        return services;
    }
}
