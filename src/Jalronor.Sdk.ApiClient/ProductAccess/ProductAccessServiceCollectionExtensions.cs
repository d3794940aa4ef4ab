using Jalronor.Sdk.ApiClient.DependencyInjection;
using Jalronor.Sdk.Composition.DependencyInjection;
using Jalronor.Sdk.Composition.Settings;
using Jalronor.Sdk.Desktop;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Jalronor.Sdk.ApiClient.ProductAccess;

/// <summary>registers a product's way in once, so nothing downstream learns the configuration keys or how the API client is set up</summary>
public static class ProductAccessServiceCollectionExtensions
{
    /// <summary>
    /// readies a product to sign its holder in: the API client, the product's options, the validated site options and the product access itself
    /// the session store arrives as a delegate, for the platform that knows where sessions are kept
    /// </summary>
    /// <param name="services">the service collection to register on</param>
    /// <param name="configuration">the configuration carrying the API client settings and the Site section</param>
    /// <param name="product">the code name the product is entitled under</param>
    /// <param name="feature">the feature the holder must be entitled to</param>
    /// <param name="sessionStore">registers the platform's session store on the collection</param>
    public static IServiceCollection AddProductAccess(
        this IServiceCollection services,
        IConfiguration configuration,
        string product,
        string feature,
        Action<IServiceCollection> sessionStore)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(configuration);
        // blank values are rejected here rather than reaching ProductAccessOptions
        ArgumentException.ThrowIfNullOrWhiteSpace(product);
        ArgumentException.ThrowIfNullOrWhiteSpace(feature);
        ArgumentNullException.ThrowIfNull(sessionStore);

        services.AddApiClient(configuration, [], sessionStore: sessionStore, identity: true, entitlements: true);

        // set from the arguments, not bound from configuration; calling this again adds another
        // configure step, so the last call's values win
        services.AddOptions<ProductAccessOptions>().Configure(options =>
        {
            options.Product = product;
            options.Feature = feature;
        });

        // ValidateOnStart makes a bad Site:BaseAddress fail when the host starts instead of on
        // first use
        services
            .AddOptions<JalronorSiteOptions>()
            .Bind(configuration.GetSection("Site"))
            .Validate(site => site.IsValid(), "Site:BaseAddress is not an absolute http or https address.")
            .ValidateOnStart();

        services.AddAppSettings(settings => settings.Define<JalronorSiteOptions>("Site"));
        // TryAdd keeps any registration made earlier, so a product can supply its own
        services.TryAddSingleton<JalronorSite>();

        // scoped, so standing and person are held per scope and shared within it
        services.TryAddScoped<ProductAccess>();
        return services;
    }
}
