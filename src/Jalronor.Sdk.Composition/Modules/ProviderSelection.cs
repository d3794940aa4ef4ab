using System.Collections.Generic;
using Jalronor.Sdk.Composition.Validation;
using Microsoft.Extensions.Options;

namespace Jalronor.Sdk.Composition.Modules;

/// <summary>
/// The section naming the provider of a module, and the candidates that section can name.
/// </summary>
/// <remarks>
/// Kept apart of the module, so that a router resolved for the application's life holds only what it reads at call time.
/// </remarks>
internal sealed class ProviderSelection
{
    /// <summary>The section naming the provider of the module.</summary>
    public required string HostName { get; init; }

    /// <summary>The key the name of the provider resolves under.</summary>
    public required string Key { get; init; }

    /// <summary>The candidates the section can name, and what a mistaken name is laid out against.</summary>
    public required IReadOnlyList<string> Candidates { get; init; }

    /// <summary>The options the name of the provider is read from.</summary>
    public required IOptionsMonitor<ProviderChoiceOptions> Choice { get; init; }

    /// <summary>The provider the application chose right this moment, which is the first one when none is named.</summary>
    public string Current()
    {
        // Read through the monitor on every call, so the latest reloaded value is used.
        var provider = Choice.Get(HostName).Provider;
        if (string.IsNullOrEmpty(provider))
        {
            return Candidates[0];
        }

        foreach (var candidate in Candidates)
        {
            if (string.Equals(candidate, provider, StringComparison.Ordinal))
            {
                return candidate;
            }
        }

        // A name outside the candidates throws, so nothing ever falls silently on the first
        // candidate when a wrong name is given.
        throw new ModuleProviderException(HostName, Key, provider, Candidates);
    }
}
