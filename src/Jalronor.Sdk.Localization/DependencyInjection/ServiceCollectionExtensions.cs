using Jalronor.Sdk.Localization.Cultures;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Jalronor.Sdk.Localization.DependencyInjection;

/// <summary>
/// <see cref="IServiceCollection"/> registrations for localization and the culture the user chose.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the framework's own localizers; each part configures <c>LocalizationOptions</c>
    /// to say where its resources live.
    /// </summary>
    public static IServiceCollection AddJalronorLocalization(this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);
        return services.AddLocalization();
    }

    /// <summary>
    /// Registers the culture kept through the <see cref="ICultureStore"/> the host registers.
    /// </summary>
    public static IServiceCollection AddJalronorStoredCulture(this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);
        services.TryAddSingleton<StoredCulture>();
        return services;
    }

    /// <summary>
    /// Applies the stored culture; called once before the first screen is drawn, since the
    /// culture is read as the screens render.
    /// </summary>
    public static ValueTask UseJalronorCultureAsync(this IServiceProvider services)
    {
        ArgumentNullException.ThrowIfNull(services);
        return services.GetRequiredService<StoredCulture>().ApplyAsync();
    }
}
