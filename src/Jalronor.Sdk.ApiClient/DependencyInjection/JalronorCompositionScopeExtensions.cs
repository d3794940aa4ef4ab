using Jalronor.Sdk.ApiClient.Modules;
using Jalronor.Sdk.Composition.DependencyInjection;
using Jalronor.Sdk.Composition.Modules;

namespace Jalronor.Sdk.ApiClient.DependencyInjection;

/// <summary>
/// The extensions on <see cref="IJalronorCompositionScope"/> that declare the API client.
/// </summary>
public static class JalronorCompositionScopeExtensions
{
    /// <summary>
    /// Declares the Jalronor API client module.
    /// </summary>
    /// <typeparam name="TScope">The scope type.</typeparam>
    /// <param name="scope">The scope.</param>
    /// <param name="configure">The configurator.</param>
    /// <returns>The scope.</returns>
    public static TScope AddApiClient<TScope>(
        this TScope scope,
        Action<ApiClientComposition> configure)
        where TScope : IJalronorCompositionScope
    {
        // The configurator is handed on to the module composition. This call only declares the
        // module; it does not register services.
        ModuleComposition.Declare(scope, configure);
        return scope;
    }

    /// <summary>
    /// Declares the Jalronor API client module with its defaults.
    /// </summary>
    /// <typeparam name="TScope">The scope type.</typeparam>
    /// <param name="scope">The scope.</param>
    /// <returns>The scope.</returns>
    public static TScope AddApiClient<TScope>(this TScope scope)
        where TScope : IJalronorCompositionScope
    {
        // An empty configurator, so both overloads declare the module the same way.
        return scope.AddApiClient(_ => { });
    }
}
