using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Pipeline;
using Jalronor.Sdk.Application.Requests;
using Jalronor.Sdk.Application.UnitOfWork;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Jalronor.Sdk.Application.DependencyInjection;

/// <summary>
/// Registers the Jalronor application-layer runtime in an <see cref="IServiceCollection"/>.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Only interfaces closed from these open generic definitions are registered; a class
    /// implementing other generic interfaces contributes nothing for them.
    /// </summary>
    private static readonly Type[] HandlerInterfaceDefinitions =
    [
        typeof(ICommandHandler<>),
        typeof(ICommandHandler<,>),
        typeof(IQueryHandler<>),
        typeof(IQueryHandler<,>),
        typeof(IStreamQueryHandler<,>),
        typeof(IStreamCommandHandler<,>),
        typeof(IDomainEventHandler<>),
        typeof(IPipelineBehavior<,>),
        typeof(IStreamPipelineBehavior<,>)
    ];

    /// <summary>
    /// Registers the <see cref="IAfterCommitEffects"/> store, a default <see cref="IRequestOrigin"/> and
    /// every handler, pipeline behaviour and domain-event handler declared in the given assembly.
    /// </summary>
    /// <exception cref="ArgumentNullException">
    /// Thrown when <paramref name="services"/> or <paramref name="assembly"/> is null.
    /// </exception>
    public static IServiceCollection AddApplication(this IServiceCollection services, System.Reflection.Assembly assembly)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(assembly);

        // TryAdd keeps any earlier registration, so calling AddApplication for several assemblies
        // registers these defaults once.
        services.TryAddScoped<IAfterCommitEffects, AfterCommitEffects>();
        services.TryAddSingleton<IRequestOrigin>(NoRequestOrigin.Instance);

        // GetTypes throws ReflectionTypeLoadException if any type in the assembly fails to load.
        foreach (var type in assembly.GetTypes().Where(type => type != null && type.IsClass && !type.IsAbstract))
        {
            foreach (var interfaceType in type.GetInterfaces())
            {
                if (!interfaceType.IsGenericType)
                {
                    continue;
                }

                var definition = interfaceType.GetGenericTypeDefinition();
                if (!HandlerInterfaceDefinitions.Contains(definition))
                {
                    continue;
                }

                // An open generic class such as a behaviour over any request is registered against
                // the open interface definition, so the container closes it per request type.
                var serviceType = type.IsGenericTypeDefinition ? definition : interfaceType;
                // AddTransient appends rather than replaces, so scanning the same assembly twice
                // registers each handler and behaviour twice, and behaviours would then run twice.
                services.AddTransient(serviceType, type);
            }
        }

        return services;
    }
}
