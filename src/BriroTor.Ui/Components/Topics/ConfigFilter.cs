using System;
using System.Collections.Generic;
using System.Linq;
using BriroTor.Contracts.Topics;

namespace BriroTor.Ui.Components.Topics;

/// <summary>
/// The config list's current filtering: the search text and whether untouched
/// default entries are hidden.
/// </summary>
/// <remarks>
/// Depends on <see cref="ConfigEntryView"/> and its origin; matching is a
/// case-insensitive name substring.
/// </remarks>
public sealed record ConfigFilter
{
    /// <summary>Shows everything: no search, defaults included.</summary>
    public static readonly ConfigFilter None = new() { Search = string.Empty, HideDefaults = false };

    /// <summary>The case-insensitive name substring; empty matches all.</summary>
    public required string Search { get; init; }

    /// <summary>Whether untouched default entries are hidden.</summary>
    public required bool HideDefaults { get; init; }

    /// <summary>Whether a search text narrows the list.</summary>
    public bool Searching => Search.Length > 0;

    /// <summary>The entries this filter keeps, in their original order.</summary>
    /// <param name="entries">Every loaded entry.</param>
    /// <returns>The surviving entries.</returns>
    public IReadOnlyList<ConfigEntryView> Apply(IReadOnlyList<ConfigEntryView> entries) =>
        Searching || HideDefaults ? [.. entries.Where(Keeps)] : entries;

    /// <summary>
    /// Called only when a search or the hide-defaults flag is active, and an entry must pass both
    /// checks to be kept.
    /// </summary>
    private bool Keeps(ConfigEntryView entry)
    {
        // Only the Default origin is hidden. Because this check comes first, a hidden default is
        // dropped even when its name matches the search.
        if (HideDefaults && entry.Origin == ConfigEntryOrigin.Default)
        {
            return false;
        }

        // Ordinal comparison ignoring case, so the search "ms" keeps "RETENTION.MS" whatever the
        // current culture is.
        return !Searching ||
               entry.Name.Contains(Search, StringComparison.OrdinalIgnoreCase);
    }
}
