using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace Jalronor.Sdk.Composition.Options;

/// <summary>
/// Creates the options of a type declared as a whole section, bound from that section before any other configuration
/// of them runs.
/// </summary>
/// <typeparam name="TOptions">The options type.</typeparam>
internal sealed class DeclaredSectionOptionsFactory<TOptions> : OptionsFactory<TOptions>
    where TOptions : class
{
    private readonly IConfiguration _section;

    public DeclaredSectionOptionsFactory(
        string section,
        IConfiguration configuration,
        IEnumerable<IConfigureOptions<TOptions>> setups,
        IEnumerable<IPostConfigureOptions<TOptions>> postConfigures,
        IEnumerable<IValidateOptions<TOptions>> validations)
        : base(setups, postConfigures, validations)
    {
        _section = configuration.GetSection(section);
    }

    /// <inheritdoc />
    protected override TOptions CreateInstance(string name)
    {
        var options = base.CreateInstance(name);
        _section.Bind(options);
        return options;
    }
}
