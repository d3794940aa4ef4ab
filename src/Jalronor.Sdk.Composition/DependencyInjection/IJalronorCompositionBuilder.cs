using Jalronor.Sdk.Composition.Modules;
using Jalronor.Sdk.Composition.Reporting;

namespace Jalronor.Sdk.Composition.DependencyInjection;

/// <summary>
/// The scope of the whole application, which composes the modules declared in it, once.
/// </summary>
public interface IJalronorCompositionBuilder : IJalronorCompositionScope
{
    /// <summary>
    /// Declares a module, composed with the others once the composition is composed.
    /// </summary>
    /// <param name="module">The module.</param>
    /// <returns>This builder.</returns>
    new IJalronorCompositionBuilder AddModule(IModule module);

    /// <summary>
    /// Registers every declared module, each after the modules it depends on.
    /// </summary>
    /// <returns>What was composed.</returns>
    ModuleCompositionReport Compose();

    /// <summary>
    /// Registers every declared module, each after the modules it depends on.
    /// </summary>
    /// <param name="cancellationToken">Stops the composition between two modules.</param>
    /// <returns>What was composed.</returns>
    Task<ModuleCompositionReport> ComposeAsync(CancellationToken cancellationToken);
}
