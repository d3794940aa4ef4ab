/*
 * Pairs a provider name with its registration, one entry per provider the settings may choose
 * between.
 */
namespace Jalronor.Sdk.Composition.Modules;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

internal sealed record ProviderCandidate
{
    /// <summary>
    /// Compared ordinally with other candidates' names, so duplicates are refused.
    /// </summary>
    public required string Name { get; init; }

    /// <summary>
    /// Registers the provider's <i>implementation</i>.
    /// </summary>
    public required Action<IServiceCollection, IConfiguration> Register { get; init; }
}
