namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// Raised while reading an app's statement of its configuration, rather than while the service
/// runs: a shared value is declared twice, the two out of sync, which the generated overview
/// cannot then report faithfully either way it reports it.
/// </summary>
public sealed class SettingDefinitionConflictException : SettingDefinitionException
{
    public string Key { get; }

    /// <summary>
    /// Private, so instances come only from Of, and Key is always the first declaration's.
    /// </summary>
    private SettingDefinitionConflictException(string key, string message) : base(message)
    {
        Key = key;
    }

    public static SettingDefinitionConflictException Of(SettingDefinition declared, SettingDefinition conflicting)
    {
        ArgumentNullException.ThrowIfNull(declared);
        ArgumentNullException.ThrowIfNull(conflicting);

        // Both definitions are described in full, so the message shows which fields disagree
        // without either being looked up.
        return new(declared.Key,
            $"The setting '{declared.Key}' is declared twice, and the two declarations do not say the same thing: " +
            $"one has it {Read(declared)}, the other {Read(conflicting)}. One key is one setting, so either the " +
            $"two declarations agree word for word or only one of them is made.");
    }

    /// <summary>
    /// The key is stated once in the message and left out here. DisplayName and Description are not
    /// described.
    /// </summary>
    private static string Read(SettingDefinition definition) =>
        $"as {definition.Kind}, {(definition.Required ? "required" : "optional")}, of the form {definition.Format}, " +
        $"allowing {Allows(definition)}, {Defaults(definition)}, {Seeds(definition)}, " +
        $"and worded by '{definition.Resource.Name}'";

    private static string Allows(SettingDefinition definition) => definition.AllowedValues.Count is 0
        ? "anything of that form"
        : string.Join(", ", definition.AllowedValues.Select(allowed => $"'{allowed}'"));

    /// <summary>
    /// States only whether a default exists, never its value. The development value is treated the
    /// same way below, while allowed values are quoted in full.
    /// </summary>
    private static string Defaults(SettingDefinition definition) => definition.DefaultValue is not null
        ? "carrying a default"
        : "carrying none";

    private static string Seeds(SettingDefinition definition) => definition.DevelopmentValue is not null
        ? "seeding development with a value"
        : "seeding it nothing in development";
}
