namespace Jalronor.Sdk.Composition.Validation;

/// <summary>
/// Says that the provider of a module cannot be told: none was declared where one is required, two were declared where
/// one is, or the setting that chooses it names none of the providers the module admits.
/// </summary>
/// <remarks>
/// A failure of the composition, raised while the modules are declared and composed, or when a provider chosen by a
/// setting is asked for.
/// </remarks>
public sealed class ModuleProviderException : InvalidOperationException
{
    /// <summary>
    /// A module that requires a provider and was declared with none.
    /// </summary>
    /// <param name="host">The module.</param>
    public ModuleProviderException(string host)
        : this(host,
            $"The module '{host}' requires a provider and none was declared. Declare the provider that adapts it to " +
            "the application with UseProvider.")
    {
    }

    /// <summary>
    /// A module whose provider cannot be told, for the reason given.
    /// </summary>
    /// <param name="host">The module.</param>
    /// <param name="message">The reason.</param>
    public ModuleProviderException(string host, string message)
        : base(message)
    {
        HostName = host;
    }

    /// <summary>
    /// A module declared with a second provider where it takes one.
    /// </summary>
    /// <param name="host">The module.</param>
    /// <param name="existing">The provider declared first.</param>
    /// <param name="added">The provider declared after it.</param>
    public ModuleProviderException(string host, string existing, string added)
        : this(host,
            $"The module '{host}' was declared with the provider '{existing}' and then with '{added}', and it runs one " +
            "provider. Declare one of them, or leave the choice between them to the settings.")
    {
    }

    /// <summary>
    /// A setting that names a provider the module does not admit.
    /// </summary>
    /// <param name="host">The module.</param>
    /// <param name="key">The key of the setting that chooses the provider.</param>
    /// <param name="provider">The provider the setting names.</param>
    /// <param name="available">The providers the module admits.</param>
    public ModuleProviderException(string host, string key, string provider, IReadOnlyList<string> available)
        : this(host,
            $"The setting '{key}' names the provider '{provider}', which the module '{host}' does not admit. " +
            $"Name one of {Listed(available)}.")
    {
    }

    /// <summary>
    /// A module whose first provider failed while no setting named a provider.
    /// </summary>
    /// <param name="host">The module.</param>
    /// <param name="key">The key of the setting that chooses the provider.</param>
    /// <param name="available">The providers the module admits.</param>
    /// <param name="firstCandidate">The provider taken because nothing named one.</param>
    /// <param name="innerException">What the provider failed with.</param>
    public ModuleProviderException(
        string host,
        string key,
        IReadOnlyList<string> available,
        string firstCandidate,
        Exception innerException)
        : base(
            $"The setting '{key}' names no provider of the module '{host}', so its first provider '{firstCandidate}' " +
            $"was taken, and it failed. Name one of {Listed(available)} in '{key}'.",
            innerException)
    {
        HostName = host;
    }

    /// <summary>The module whose provider cannot be told.</summary>
    public string HostName { get; }

    private static string Listed(IReadOnlyList<string> available)
        => string.Join(", ", available.Select(name => $"'{name}'"));
}
