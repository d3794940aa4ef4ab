namespace Jalronor.Sdk.Composition.Modules;

/// <summary>
/// A module that binds an options type from the section named after it.
/// </summary>
public interface IConfigurableModule : IModule
{
    /// <summary>
    /// Gets the options type the module binds, or <see langword="null"/> when it binds none.
    /// </summary>
    Type? ConfigurationType { get; }
}
