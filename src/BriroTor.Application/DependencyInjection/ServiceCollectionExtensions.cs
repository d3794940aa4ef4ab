using Jalronor.Sdk.Application.DependencyInjection;
using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Application.DomainEvents;
using Jalronor.Sdk.Composition.Time;
using BriroTor.Application.About;
using BriroTor.Application.Settings;
using BriroTor.Application.Updates;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace BriroTor.Application.DependencyInjection;

/// <summary>
/// The composition the application layer is responsible for.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the dispatcher, the use cases it runs, and the settings they act on.
    /// </summary>
    public static IServiceCollection AddGarvotecApplication(this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);

        services.AddApplication(GarvotecApplication.Assembly);
        // TryAdd keeps any earlier registration, so a host can supply its own dispatcher or
        // publisher before calling this.
        services.TryAddScoped<IDispatcher, Dispatcher>();
        services.TryAddScoped<IDomainEventPublisher, DomainEventPublisher>();

        // One copy of the settings, shared by every window in the process.
        services.TryAddSingleton<AppSettingsState>();

        // What this process is, built once for every caller.
        services.TryAddSingleton<RunningBuild>(RunningBuild.OfThisProcess());

        // AddOptions registers the options services only if they are absent, so calling it again
        // adds nothing.
        services.AddOptions();
        services.TryAddSingleton<TimeProvider>(StorableTimeProvider.System);

        return services;
    }

    /// <summary>
    /// Registers the update check.
    /// </summary>
    /// <remarks>
    /// Kept apart from <see cref="AddGarvotecApplication"/>.
    /// </remarks>
    public static IServiceCollection AddGarvotecUpdates(this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);

        // Registered here as well so this method can be used without AddGarvotecApplication; with
        // TryAdd, whichever call runs first wins and the second adds nothing.
        services.TryAddSingleton<TimeProvider>(StorableTimeProvider.System);
        services.TryAddSingleton<UpdateOffer>();

        return services;
    }
}
