using System.Collections.Generic;
using Jalronor.Sdk.Composition.Options;
using Jalronor.Sdk.Composition.Settings;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace Jalronor.Sdk.Composition.DependencyInjection;

/// <summary>
/// Declares the settings the application reads into the holder of the setting definitions.
/// </summary>
public static class AppSettingsServiceCollectionExtensions
{
    /// <summary>
    /// Registers the holder of the setting definitions, when none is registered yet.
    /// </summary>
    public static IServiceCollection AddAppSettings(this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);

        DeclaredIn(services);
        return services;
    }

    /// <summary>Declares the settings in <paramref name="configure"/>, through the holder of the setting definitions.</summary>
    /// <remarks>
    /// Every options class declared with a section is created by a factory that binds it from that section.
    /// </remarks>
    public static IServiceCollection AddAppSettings(this IServiceCollection services, Action<AppSettingsComposition> configure)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(configure);

        var composition = new AppSettingsComposition();
        configure(composition);

        var declaration = DeclaredIn(services);
        declaration.Declare(composition.Declared);
        declaration.Exclude(composition.Excluded);

        foreach (var (options, section) in composition.Sections)
        {
            var factory = typeof(IOptionsFactory<>).MakeGenericType(options);
            // TryAdd keeps the first factory registered for an options type, so a later
            // declaration of the same type does not replace it.
            services.TryAdd(ServiceDescriptor.Transient(factory, provider =>
                ActivatorUtilities.CreateInstance(provider, typeof(DeclaredSectionOptionsFactory<>).MakeGenericType(options), section)));
        }

        return services;
    }

    /// <summary>
    /// The holder of the setting definitions registered in <paramref name="services"/>, registered first when there is none.
    /// </summary>
    /// <remarks>
    /// The holder is registered under both <see cref="SettingDefinitions"/> and <see cref="ISettingDefinitions"/>.
    /// </remarks>
    internal static SettingDefinitions DeclaredIn(IServiceCollection services)
    {
        // Only a holder registered as an instance is found; one registered any other way is not
        // seen, and a second holder gets registered.
        if (services.FirstOrDefault(descriptor => descriptor.ServiceType == typeof(SettingDefinitions))?.ImplementationInstance
            is SettingDefinitions found)
        {
            return found;
        }

        var declared = new SettingDefinitions();
        services.AddSingleton(declared);
        // Both service types share one instance, so definitions declared through either are seen
        // by both.
        services.AddSingleton<ISettingDefinitions>(declared);
        return declared;
    }
}
