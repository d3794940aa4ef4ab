using System.Reflection;
using Jalronor.Sdk.Application.DependencyInjection;
using Jalronor.Sdk.Composition.Modules;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Application.Modules;

/// <summary>
/// The scope for the Application layer inside a host's composition — "which handlers the
/// Application scans" is the one question, and there is nothing else to configure.
/// </summary>
public sealed class ApplicationComposition : ModuleComposition
{
    private Assembly? _handlerAssembly;

    /// <summary>
    /// The name this scope goes by in a host's composition.
    /// </summary>
    public override string HostName => "Application";

    /// <summary>
    /// The assembly searched for the application's handlers. The scope takes exactly one assembly;
    /// calling this a second time is an error.
    /// </summary>
    public ApplicationComposition ScanHandlersIn(Assembly assembly)
    {
        ArgumentNullException.ThrowIfNull(assembly);

        // A second call is refused rather than replacing the first, so a composition cannot
        // silently drop the assembly it was first given.
        if (_handlerAssembly is not null)
        {
            throw new InvalidOperationException(
                $"{nameof(ScanHandlersIn)} was already called with '{_handlerAssembly.GetName().Name}'. " +
                "The application module scans a single assembly.");
        }

        _handlerAssembly = assembly;

        return this;
    }

    /// <summary>
    /// The missing assembly is found only when the module is built, not when the scope is declared,
    /// so ScanHandlersIn can be called anywhere inside the scope.
    /// </summary>
    protected override IModule CreateModule() => new ApplicationModule(
        _handlerAssembly ?? throw new InvalidOperationException(
            $"The '{HostName}' module has no assembly to scan. Call {nameof(ScanHandlersIn)} " +
            "inside its scope with the assembly that holds the handlers of the application."));
}
