namespace Jalronor.Sdk.Composition.Modules;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// One part of an application that registers its own services, once the modules it depends on
/// have registered theirs.
/// </summary>
public interface IModule
{
    /// <summary>
    /// Gets the name other modules depend on this one by.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the names of the modules that register before this one.
    /// </summary>
    IReadOnlyCollection<string> DependsOn { get; }

    /// <summary>
    /// Registers the module's services.
    /// </summary>
    /// <param name="services">The application's services.</param>
    /// <param name="configuration">The application's configuration.</param>
    void ConfigureServices(IServiceCollection services, IConfiguration configuration);
}
