/*
 * Carries a single optional provider name, null when none is given.
 */
namespace Jalronor.Sdk.Composition.Modules;

internal sealed class ProviderChoiceOptions
{
    public string? Provider { get; set; }
}
