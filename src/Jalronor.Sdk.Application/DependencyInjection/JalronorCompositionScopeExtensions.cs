using Jalronor.Sdk.Application.Modules;
using Jalronor.Sdk.Composition.DependencyInjection;
using Jalronor.Sdk.Composition.Modules;

namespace Jalronor.Sdk.Application.DependencyInjection;

/// <summary>
/// Composition-shaped <c>AddApplication</c> for the fluent <see cref="IJalronorCompositionScope"/> surface.
/// Declares an <see cref="ApplicationComposition"/> module in the scope.
/// </summary>
public static class JalronorCompositionScopeExtensions
{
    /// <summary>
    /// Declares application-layer composition and returns the scope.
    /// </summary>
    public static TScope AddApplication<TScope>(
        this TScope scope,
        Action<ApplicationComposition> configure)
        where TScope : IJalronorCompositionScope
    {
        // Only declares the module in the scope; configure is handed to ModuleComposition and no
        // services are registered here.
        ModuleComposition.Declare(scope, configure);
        return scope;
    }
}
