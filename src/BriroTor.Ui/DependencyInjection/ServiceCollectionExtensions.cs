using Jalronor.Sdk.ApiClient.ProductAccess;
using Jalronor.Sdk.Composition.Time;
using Jalronor.Sdk.Entitlements.Contracts;
using BriroTor.Contracts.Entitlements;
using BriroTor.Ui.Primitives.Icons;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.DependencyInjection;

/// <summary>
/// <see cref="IServiceCollection"/> registrations for the Ui layer.
/// Ui follows Localization: string resources live here and read through the framework's own localizers.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the Ui layer: localization, the clock, icon rendering and the per-circuit services.
    /// </summary>
    public static IServiceCollection AddGarvotecUi(this IServiceCollection services)
    {
        // Throws before any registration, so a null collection never half-registers.
        ArgumentNullException.ThrowIfNull(services);

        /*
        Resource names carry the namespace their type sits in (BriroTor.Ui...), so without this
        the resources never load and every string shows its key.
        */
        services.AddLocalization(options => options.ResourcesPath = TheResources);

        // The SDK's storable system clock, unless the host registered a TimeProvider first.
        services.TryAddSingleton<TimeProvider>(StorableTimeProvider.System);

        services.AddLogging();

        // The icon set reads from this assembly and is shared app-wide as a singleton.
        services.TryAddSingleton<IIconSet>(provider =>
            new IconSet(typeof(IconSet).Assembly, provider.GetRequiredService<Microsoft.Extensions.Logging.ILogger<IconSet>>()));

        // Scoped, one instance per circuit.
        services.TryAddScoped<OpenConnections>();
        // Scoped, so each circuit gets its own instance and state never crosses sessions.
        services.TryAddScoped<Notifications>();
        services.TryAddScoped<Clipboard>();

        return services;
    }

    /// <summary>
    /// Registers the account surface through the SDK's product access, entitled by the workbench feature.
    /// </summary>
    /// <param name="services">The service collection.</param>
    /// <param name="configuration">Configuration the product access reads.</param>
    /// <param name="sessionStore">Host-owned persistent session store setup.</param>
    /// <returns>The same service collection.</returns>
    public static IServiceCollection AddGarvotecAccount(
        this IServiceCollection services,
        IConfiguration configuration,
        Action<IServiceCollection> sessionStore)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(configuration);
        ArgumentNullException.ThrowIfNull(sessionStore);

        // The product key and the workbench feature's entitlement name decide which access this session
        // is checked against.
        return services.AddProductAccess(
            configuration,
            Garvotec,
            EntitlementNaming.Of(GarvotecFeature.Workbench),
            sessionStore);
    }

    private const string TheResources = "Resources";

    private const string Garvotec = "garvotec";
}
