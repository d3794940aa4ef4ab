using System;

namespace BriroTor.Domain.Sessions;

/// <summary>
/// A tab open in the editor of a connection: the data and the configuration of one topic, the state
/// of one consumer group, or the content of one message.
/// </summary>
/// <remarks>
/// These tabs live together in one editor: the strip keeps one tab per topic, whichever view of it
/// is shown.
/// </remarks>
public abstract record SessionTab
{
    /// <summary>
    /// Only types in this assembly can derive, so the kinds of tab are the ones declared here.
    /// </summary>
    private protected SessionTab()
    {
    }

    /// <summary>
    /// Gets the name identifying a tab of its kind.
    /// </summary>
    /// <value>The key of its kind.</value>
    /// <remarks>
    /// Two tabs of one kind are equal when their keys are: the editor opens at most one of each.
    /// </remarks>
    public abstract string Key { get; }

    /// <summary>
    /// Check a name a tab is keyed on.
    /// </summary>
    /// <param name="value">The name given.</param>
    /// <param name="name">The name of the parameter.</param>
    /// <returns>The name.</returns>
    private protected static string Named(string value, string name)
    {
        // A null name throws ArgumentNullException, and an empty or whitespace name throws
        // ArgumentException, each naming the property that was set.
        ArgumentException.ThrowIfNullOrWhiteSpace(value, name);
        return value;
    }
}
