/*
 * Passes each IModule member through to a wrapped module, so subclasses override only what they
 * change and wrappers can nest inside one another.
 */
namespace Jalronor.Sdk.Composition.Modules;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

internal abstract class ModuleDecorator : IModule
{
    /// <summary>
    /// Gets the un-wrapped module.
    /// </summary>
    public required IModule Inner { get; init; }

    /// <inheritdoc/>
    public virtual string Name => this.Inner.Name;

    /// <inheritdoc/>
    public virtual IReadOnlyCollection<string> DependsOn => this.Inner.DependsOn;

    /// <inheritdoc/>
    public virtual void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        => this.Inner.ConfigureServices(services, configuration);

    /// <summary>
    /// Strips nested decorators recursively, e.g. a HostedModule around a ProvidedModule yields the
    /// module both wrap.
    /// </summary>
    public static IModule Unwrap(IModule module) => module is ModuleDecorator decorator ? Unwrap(decorator.Inner) : module;
}
