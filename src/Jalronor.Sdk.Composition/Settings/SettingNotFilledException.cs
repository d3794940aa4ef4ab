using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// Says that a setting asked for has no value, and names the settings that would.
/// </summary>
/// <remarks>
/// <para>
/// The console is the place of the truth: a setting that holds no value there and is not declared with a default is one
/// nobody meant this package to run with. A key with no value therefore stops what was asked for rather than quietly
/// serving something else for it, and names the console where the value wants to be written.
/// </para>
/// <para>
/// A failure to operate, not a programming fault: the declaration is in the code and nothing differs between two
/// machines of the same package except what the console holds, so the same declaration refuses on one machine while
/// another is running.
/// </para>
/// </remarks>
public sealed class SettingNotFilledException : InvalidOperationException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SettingNotFilledException"/> class.
    /// </summary>
    /// <param name="key">The key the value of which was not found.</param>
    public SettingNotFilledException(string key) : this([KeyOf(key)]) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="SettingNotFilledException"/> class.
    /// </summary>
    /// <param name="keys">
    /// The keys the values of which were not found. At least one.
    /// </param>
    /// <remarks>
    /// Several keys, and not one refusal a key, so that refusing at the first key found empty does not hide the others.
    /// </remarks>
    public SettingNotFilledException(IEnumerable<string> keys) : this(Ordered(keys)) { }

    /// <summary>
    /// Keys is the same list the message was built from, so both always name the same keys in the
    /// same order.
    /// </summary>
    private SettingNotFilledException(IReadOnlyList<string> keys) : base(MessageOf(keys)) => Keys = keys;

    /// <summary>
    /// The keys the values of which were not found.
    /// </summary>
    public IReadOnlyList<string> Keys { get; }

    private static string KeyOf(string key)
    {
        // A blank key is refused before any message is built from it.
        ArgumentException.ThrowIfNullOrWhiteSpace(key);

        return key;
    }

    /// <summary>
    /// The keys, in an order that is always the same: the refusal does not depend on the order anything was asked in.
    /// </summary>
    /// <param name="keys">The keys.</param>
    private static IReadOnlyList<string> Ordered(IEnumerable<string> keys)
    {
        ArgumentNullException.ThrowIfNull(keys);

        var asked = keys.ToList();

        // An empty set is refused, because a message naming no key would tell nobody what to fill.
        if (asked.Count is 0)
        {
            throw new ArgumentException(
                "A refusal for a setting nobody filled names at least one key.",
                nameof(keys));
        }

        foreach (var key in asked)
        {
            // Every key is checked, not just the first, and the refusal names the keys parameter.
            ArgumentException.ThrowIfNullOrWhiteSpace(key, nameof(keys));
        }

        var ordered = new List<string>();
        // Repeats are dropped and the rest ordered ordinally. Example: "b", "a", "b" give Keys
        // ["a", "b"] and a message starting "The settings 'a', 'b' hold no value".
        ordered.AddRange(asked.Distinct(StringComparer.Ordinal).Order(StringComparer.Ordinal));

        return ordered;
    }

    /// <summary>
    /// A count of 1 switches every word to the singular. There is always at least one key, because
    /// Ordered refuses none.
    /// </summary>
    private static string MessageOf(IReadOnlyList<string> keys)
        => $"{(keys.Count is 1 ? "The setting" : "The settings")} {string.Join(", ", keys.Select(key => $"'{key}'"))} " +
           $"{(keys.Count is 1 ? "holds" : "hold")} no value, and what was asked for cannot be done without " +
           $"{(keys.Count is 1 ? "it" : "them")}. Fill {(keys.Count is 1 ? "it" : "them")} in the console of the app; " +
           $"the app reads the value as soon as it is written, with no restart.";
}
