using Jalronor.Sdk.Application.DependencyInjection;
using Jalronor.Sdk.Application.DomainEvents;
using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Composition.Modules;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;

namespace Jalronor.Sdk.Application.Modules;

/// <summary>
/// The Application layer as a composable module: the application's handlers from the scanned
/// assembly, request dispatch and domain event publishing.
/// </summary>
internal sealed class ApplicationModule : IModule
{
    private readonly Assembly _handlerAssembly;

    public ApplicationModule(Assembly handlerAssembly)
    {
        ArgumentNullException.ThrowIfNull(handlerAssembly);
        _handlerAssembly = handlerAssembly;
    }

    /// <inheritdoc/>
    public string Name => "Application";

    /// <inheritdoc/>
    public IReadOnlyCollection<string> DependsOn => [];

    /// <inheritdoc/>
    public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        services.AddApplication(_handlerAssembly);
        // Scoped, so the dispatcher and publisher resolve handlers and per-request services from
        // the scope they are created in.
        services.AddScoped<IDispatcher, Dispatcher>();
        services.AddScoped<IDomainEventPublisher, DomainEventPublisher>();
    }
}
