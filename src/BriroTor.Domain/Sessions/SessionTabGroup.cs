using System;
using System.Collections.Generic;
using System.Linq;

namespace BriroTor.Domain.Sessions;

/// <summary>
/// A group of the editor: the tabs open in it, and the one of them selected.
/// </summary>
/// <remarks>
/// The editor holds at most two of them, side by side or one above the other.
/// </remarks>
public sealed record SessionTabGroup
{
    /// <summary>
    /// The group of an editor with nothing open in it: no tab, nothing selected.
    /// </summary>
    public static SessionTabGroup Empty { get; } = new([], null);

    private readonly IReadOnlyList<SessionTab> tabs;
    private readonly string? selected;

    /// <summary>
    /// Nothing is checked here, so only Of and Empty build groups, and Of keeps keys unique and the
    /// selection among them.
    /// </summary>
    private SessionTabGroup(IReadOnlyList<SessionTab> tabs, string? selected)
    {
        this.tabs = tabs;
        this.selected = selected;
    }

    /// <summary>
    /// Gets the tabs open in the group, in the order of the tab strip of its header.
    /// </summary>
    /// <value>Never repeating a key; empty when the group holds none.</value>
    public IReadOnlyList<SessionTab> Tabs { get => tabs; }

    /// <summary>
    /// Gets the tab among them the group shows.
    /// </summary>
    /// <value>The tab's <see cref="SessionTab.Key"/>; <c data-lang="csharp">null</c> when nothing is selected.</value>
    public string? Selected { get => selected; }

    /// <summary>
    /// Build a group out of its tabs, the selection and the order they come in.
    /// </summary>
    /// <param name="tabs">The tabs open in the group; each key once, at its first place.</param>
    /// <param name="selected">The <see cref="SessionTab.Key"/> selected; an unknown key selects nothing.</param>
    /// <returns>The group.</returns>
    /// <remarks>
    /// An empty group selects nothing: the selection is cleared, like on an empty strip.
    /// </remarks>
    public static SessionTabGroup Of(IEnumerable<SessionTab> tabs, string? selected)
    {
        ArgumentNullException.ThrowIfNull(tabs);
        var kept = new List<SessionTab>();
        // Keys compare ordinally, so two topic names that differ only in case are two tabs.
        var taken = new HashSet<string>(StringComparer.Ordinal);
        foreach (var tab in tabs)
        {
            // A single null tab rejects the whole group, and no tab is dropped in its place.
            if (tab == null)
            {
                throw new ArgumentException("A tab is null.", nameof(tabs));
            }
            // Add is false for a repeated key, so the first tab wins and keeps its place. A topic
            // given first on records and then on configuration stays one tab, on records.
            if (taken.Add(tab.Key))
            {
                kept.Add(tab);
            }
        }
        // Only a key among the kept tabs is selected, and anything else gives null, so a group
        // with no tabs always selects nothing.
        return new(kept, selected != null && taken.Contains(selected) ? selected : null);
    }
}
