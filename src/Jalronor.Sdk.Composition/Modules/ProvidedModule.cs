namespace Jalronor.Sdk.Composition.Modules;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

internal sealed class ProvidedModule : ModuleDecorator
{
    /// <summary>
    /// Gets the name of the provider chosen for this module.
    /// </summary>
    public required string ProviderName { get; init; }

    /// <summary>
    /// Gets the registration of the provider.
    /// </summary>
    public required Action<IServiceCollection, IConfiguration> RegisterProvider { get; init; }

    /// <inheritdoc/>
    public override void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        // The module registers first, then its provider.
        this.Inner.ConfigureServices(services, configuration);
        // With Microsoft.Extensions.DependencyInjection the last registration of a service wins,
        // so the provider's implementation replaces the module's.
        this.RegisterProvider(services, configuration);
    }
}
