using Jalronor.Sdk.Composition.Modules;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Composition.DependencyInjection;

/// <summary>
/// Where modules are declared: the application's services, its configuration, and the modules
/// composed into it.
/// </summary>
public interface IJalronorCompositionScope
{
    /// <summary>The application's services.</summary>
    IServiceCollection Services { get; }

    /// <summary>The application's configuration.</summary>
    IConfiguration Configuration { get; }

    /// <summary>
    /// Declares a module, composed with the others once the composition is composed.
    /// </summary>
    /// <param name="module">The module.</param>
    /// <returns>This scope.</returns>
    IJalronorCompositionScope AddModule(IModule module);
}
