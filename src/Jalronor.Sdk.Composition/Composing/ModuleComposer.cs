using Jalronor.Sdk.Composition.Modules;
using Jalronor.Sdk.Composition.Reporting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Composition.Composing;

/// <summary>
/// Registers the modules of a composition, each after the modules it depends on, and reports what it composed.
/// </summary>
/// <remarks>
/// Modules that do not depend on each other keep the order they were declared in.
/// </remarks>
internal static class ModuleComposer
{
    /// <summary>
    /// Registers the modules in the order of their dependencies.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// When a module depends on one that was not declared, or modules depend on each other in a circle.
    /// </exception>
    public static ModuleCompositionReport Compose(
        IServiceCollection services,
        IConfiguration configuration,
        IReadOnlyList<IModule> modules)
    {
        return ComposeInOrder(services, configuration, modules, CancellationToken.None);
    }

    /// <inheritdoc cref="Compose"/>
    public static Task<ModuleCompositionReport> ComposeAsync(
        IServiceCollection services,
        IConfiguration configuration,
        IReadOnlyList<IModule> modules,
        CancellationToken cancellationToken)
    {
        // Registering services does not wait on anything, so the modules run here and the token
        // is checked between two of them.
        return Task.FromResult(ComposeInOrder(services, configuration, modules, cancellationToken));
    }

    private static ModuleCompositionReport ComposeInOrder(
        IServiceCollection services,
        IConfiguration configuration,
        IReadOnlyList<IModule> modules,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(configuration);
        ArgumentNullException.ThrowIfNull(modules);

        var entries = new List<ModuleCompositionEntry>();
        foreach (var module in Ordered(modules))
        {
            cancellationToken.ThrowIfCancellationRequested();

            module.ConfigureServices(services, configuration);
            // Read after the module ran: a provider chosen by a setting is known only then.
            entries.Add(EntryOf(module, configuration));
        }

        return new ModuleCompositionReport { Modules = entries };
    }

    /// <summary>
    /// The modules, each after those it depends on; of the modules ready to run, the one declared first runs first.
    /// </summary>
    private static List<IModule> Ordered(IReadOnlyList<IModule> modules)
    {
        var declared = modules.Select(module => module.Name).ToHashSet(StringComparer.Ordinal);
        foreach (var module in modules)
        {
            var missing = module.DependsOn.FirstOrDefault(name => !declared.Contains(name));
            if (missing is not null)
            {
                throw new InvalidOperationException(
                    $"The module '{module.Name}' depends on the module '{missing}', which is not declared in this " +
                    "composition. Declare it, or drop the dependency.");
            }
        }

        var ordered = new List<IModule>();
        var placed = new HashSet<string>(StringComparer.Ordinal);
        var waiting = modules.ToList();
        while (waiting.Count > 0)
        {
            // A module is ready once every module of each name it depends on has been placed.
            var ready = waiting.FirstOrDefault(module => module.DependsOn.All(name =>
                placed.Contains(name) && waiting.All(other => other == module || !string.Equals(other.Name, name, StringComparison.Ordinal))));
            if (ready is null)
            {
                throw new InvalidOperationException(
                    $"The modules {string.Join(", ", waiting.Select(module => $"'{module.Name}'"))} depend on each other " +
                    "in a circle, so none of them can be registered first.");
            }

            waiting.Remove(ready);
            ordered.Add(ready);
            placed.Add(ready.Name);
        }

        return ordered;
    }

    /// <summary>
    /// What the report says of one module: the host it was declared for and the provider chosen for it, read off its
    /// layers, and the options it binds from the section named after it.
    /// </summary>
    private static ModuleCompositionEntry EntryOf(IModule module, IConfiguration configuration)
    {
        string? host = null;
        string? provider = null;
        for (var layer = module; layer is ModuleDecorator decorator; layer = decorator.Inner)
        {
            switch (decorator)
            {
                case HostedModule hosted:
                    host ??= hosted.HostName;
                    break;
                case ProvidedModule provided:
                    provider ??= provided.ProviderName;
                    break;
                case ProviderChosenBySettingModule chosen:
                    provider ??= chosen.ProviderName;
                    break;
            }
        }

        var type = (ModuleDecorator.Unwrap(module) as IConfigurableModule)?.ConfigurationType;

        return new ModuleCompositionEntry
        {
            Name = module.Name,
            DependsOn = module.DependsOn,
            Host = host,
            Provider = provider,
            Configuration = type is null ? null : configuration.GetSection(module.Name).Get(type),
        };
    }
}
