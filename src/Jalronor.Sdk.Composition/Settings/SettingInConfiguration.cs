using Microsoft.Extensions.Configuration;

namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// The value of a declared key, read out of whatever a package holds of it.
/// </summary>
/// <remarks>
/// A list is stored one value per position under the one key, which is how .NET stores a collection wherever a
/// configuration source makes it keys, and under no value of its own. So reading a list out as the string a single
/// value is finds nothing of its items. This reads a declared list out as its items one per line, and every other key
/// out as its string, which the binder it is handed to parses as what the shape declares it is.
/// </remarks>
public static class SettingInConfiguration
{
    /// <summary>
    /// The value of one key, read out of one provider.
    /// </summary>
    /// <param name="configuration">The configuration that holds it.</param>
    /// <param name="definition">
    /// The declaration of the key, or <see langword="null"/> when nothing declared it: only the shape decides how the
    /// value is read out.
    /// </param>
    /// <param name="key">The key.</param>
    /// <returns>
    /// The value, or null when the configuration does not hold it: for a list, the items that hold a value, one per
    /// line, and nothing where no item holds one.
    /// </returns>
    public static string? Of(IConfiguration configuration, SettingDefinition? definition, string key)
    {
        ArgumentNullException.ThrowIfNull(configuration);
        ArgumentException.ThrowIfNullOrWhiteSpace(key);

        // A null definition takes this path too. An undeclared key has no shape, so it is read as
        // one string.
        if (definition?.Format is not SettingFormat.List)
        {
            // Anything but a list is read out as the string it is.
            return configuration[key];
        }

        // A position that holds no value is no item: the items written are the ones that hold one.
        var items = configuration.GetSection(key).GetChildren()
                                 .Select(item => item.Value)
                                 .OfType<string>()
                                 .ToArray();

        if (items.Length is not 0)
        {
            // Example: "Origins:0" = "a" and "Origins:1" = "b" give "a\nb". A position that holds
            // only nested keys has a null value and was dropped above.
            return SettingList.Written(items);
        }
        // Null, not an empty string: the configuration holds no item of the list.
        return null;
    }
}
