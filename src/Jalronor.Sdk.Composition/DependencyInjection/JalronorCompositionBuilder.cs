using System.Collections.Generic;
using Jalronor.Sdk.Composition.Modules;
using Jalronor.Sdk.Composition.Composing;
using Jalronor.Sdk.Composition.Reporting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;


namespace Jalronor.Sdk.Composition.DependencyInjection;

/// <summary>
/// Collects the module registrations of the application before any of them is composed.
/// </summary>
/// <remarks>
/// Modules can be added until the builder is composed, which it is only once.
/// </remarks>
internal sealed class JalronorCompositionBuilder : IJalronorCompositionBuilder, IJalronorCompositionScope
{
    private readonly List<IModule> _modules = new();

    /// <summary>Guards against the builder being composed twice.</summary>
    private bool _isComposed;

    public required IServiceCollection Services { get; init; }
    public required IConfiguration Configuration { get; init; }

    public IJalronorCompositionBuilder AddModule(IModule module)
    {
        ArgumentNullException.ThrowIfNull(module);

        if (_isComposed)
        {
            throw new InvalidOperationException(
                "This composition was already composed. Declare every module before composing it.");
        }

        _modules.Add(module);
        return this;
    }

    IJalronorCompositionScope IJalronorCompositionScope.AddModule(IModule module)
    {
        return AddModule(module);
    }

    public ModuleCompositionReport Compose()
    {
        // Marked before composing, so a composition that throws can still never be run a second
        // time.
        MarkComposed();

        return ModuleComposer.Compose(Services, Configuration, _modules);
    }

    public Task<ModuleCompositionReport> ComposeAsync(CancellationToken cancellationToken)
    {
        MarkComposed();

        return ModuleComposer.ComposeAsync(Services, Configuration, _modules, cancellationToken);
    }

    /// <summary>Marks this composition as composed and refuses a second composition.</summary>
    private void MarkComposed()
    {
        if (_isComposed)
        {
            throw new InvalidOperationException(
                "This composition was already composed. Compose it once, at the end of the chain that opened it.");
        }

        _isComposed = true;
    }
}
