/*
 * Holds the choices gathered by ApiClientComposition and, when services are configured, hands them
 * all to AddApiClient along with the configuration. The module declares no dependencies and names
 * ApiClientOptions as its configuration type.
 */
using Jalronor.Sdk.ApiClient.DependencyInjection;
using Jalronor.Sdk.ApiClient.Modules;
using Jalronor.Sdk.Composition.Modules;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.ApiClient.Modules;

internal sealed class ApiClientModule : IConfigurableModule
{
    public required IReadOnlyCollection<ApiClientRegistration> Clients { get; init; }
    public Action<IServiceCollection>? SessionStore { get; init; }
    public bool SendAcceptLanguage { get; init; } = true;
    public bool Resilience { get; init; } = true;
    public bool Identity { get; init; }
    public bool Members { get; init; }
    public bool Tenants { get; init; }
    public bool Federation { get; init; }
    public bool Entitlements { get; init; }
    public bool Billing { get; init; }
    public bool Settings { get; init; }
    public bool Storage { get; init; }
    public bool Apps { get; init; }
    public string Name => "ApiClient";
    public IReadOnlyCollection<string> DependsOn => [];
    public Type? ConfigurationType => typeof(ApiClientOptions);

    public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        // Both arguments are checked before anything is registered.
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(configuration);
        // AddApiClient takes the flags positionally in its own order, with Identity before
        // Resilience and Tenants and Apps last, so reordering the arguments here would swap
        // boolean switches without any compile error.
        services.AddApiClient(
            configuration,
            Clients,
            SessionStore,
            SendAcceptLanguage,
            Identity,
            Resilience,
            Members,
            Federation,
            Entitlements,
            Billing,
            Settings,
            Storage,
            Tenants,
            Apps);
    }
}
