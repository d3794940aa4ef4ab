using System;
using System.Collections.Generic;
using System.Linq;

namespace BriroTor.Domain.Sessions;
/// <summary>
/// The editor session of a connection: whether the tools host is open and the tab of the command and each topic.
/// </summary>
public sealed record ConnectionSession
{
    /// <summary>
    /// A session just opened: the group without any tab, and the host shown.
    /// </summary>
    public static ConnectionSession Fresh { get; } = new(true, [SessionTabGroup.Empty], 0, SessionSplitOrientation.Vertical);

    /// <summary>
    /// The most the editor is split in.
    /// </summary>
    public const int MaximumGroups = 2;

    private readonly bool toolWindowOpen;
    private readonly IReadOnlyList<SessionTabGroup> groups;
    private readonly int focusedGroup;
    private readonly SessionSplitOrientation orientation;

    /// <summary>
    /// No check runs here, so only Fresh and Of create sessions, and Of keeps every rule a session
    /// holds.
    /// </summary>
    private ConnectionSession(bool toolWindowOpen, IReadOnlyList<SessionTabGroup> groups, int focusedGroup,
        SessionSplitOrientation orientation)
    {
        this.toolWindowOpen = toolWindowOpen;
        this.groups = groups;
        this.focusedGroup = focusedGroup;
        this.orientation = orientation;
    }

    // One tab per topic, and only one, whatever the section opened.
    // The view is a property of the tab:
    // derived, not stored,
    // so no place but the tab itself can disagree with the section the view shows.

    /// <summary>
    /// Gets whether the host of the tools is open, shown at the right edge of the window.
    /// </summary>
    /// <value>
    /// Either it is open, or it is not.
    /// </value>
    public bool ToolWindowOpen { get => toolWindowOpen; }

    /// <summary>
    /// Gets the groups of the editor, in the order of their tabs: just one until it is split.
    /// </summary>
    public IReadOnlyList<SessionTabGroup> Groups { get => groups; }

    /// <summary>
    /// Gets the group whose tabs the window is selecting.
    /// </summary>
    /// <value>
    /// Always an index taken out of the groups: <c data-lang="csharp">0</c> when there is one group only.
    /// </value>
    public int FocusedGroup { get => focusedGroup; }

    /// <summary>
    /// Gets the side by which the editor splits - meaningful once it is split.
    /// </summary>
    /// <value>
    /// Either vertical, or horizontal.
    /// </value>
    public SessionSplitOrientation Orientation { get => orientation; }

    /// <summary>
    /// Gets whether the editor is split in two parts instead of one.
    /// </summary>
    /// <value>Whether there are two groups.</value>
    public bool IsSplit => Groups.Count > 1;

    /// <summary>
    /// Gets the tabs open in the first group.
    /// </summary>
    /// <value>The open tabs, in the order of the tab strip.</value>
    public IReadOnlyList<SessionTab> Tabs => Groups[0].Tabs;

    /// <summary>
    /// Gets the tab selected in the first group.
    /// </summary>
    /// <value>Its <see cref="SessionTab.Key"/> , or <c data-lang="csharp">null</c> when there is no tab.</value>
    /// <remarks>
    /// This is the whole selection only with a single group: once the editor is split, the selection of
    /// the other group lives in the group itself.
    /// </remarks>
    public string? Selected => Groups[0].Selected;

    /// <summary>
    /// Build a session out of its tabs, whichever the order they come in.
    /// </summary>
    /// <param name="toolWindowOpen">Whether the tool window is open.</param>
    /// <param name="tabs">The tabs open in the group.</param>
    /// <param name="selected">The <see cref="SessionTab.Key"/> selected.</param>
    /// <returns>The session.</returns>
    public static ConnectionSession Of(bool toolWindowOpen, IEnumerable<SessionTab> tabs, string? selected) =>
        new(toolWindowOpen, [SessionTabGroup.Of(tabs, selected)], 0, SessionSplitOrientation.Vertical);

    /// <summary>
    /// Build a session out of its groups of tabs: one, or the two of a split editor.
    /// </summary>
    /// <param name="toolWindowOpen">Whether the tool window is open.</param>
    /// <param name="groups">The groups, in the order of their tabs - never more than two.</param>
    /// <param name="focusedGroup">The index of the group whose tabs the window selects.</param>
    /// <param name="orientation">The side by which the editor splits once it is.</param>
    /// <returns>The session.</returns>
    /// <remarks>
    /// An empty group is dropped, and the focus follows the group it was given on; focus on an
    /// empty group falls back to the first group kept.
    /// When no group carries a tab at all the editor is not split whatever the groups say -
    /// the group of the new session, open and with no tab.
    /// </remarks>
    public static ConnectionSession Of(bool toolWindowOpen, IEnumerable<SessionTabGroup> groups,
        int focusedGroup, SessionSplitOrientation orientation)
    {
        ArgumentNullException.ThrowIfNull(groups);
        if (!Enum.IsDefined(orientation))
        {
            throw new ArgumentOutOfRangeException(nameof(orientation), orientation,
                "The orientation is neither of the two.");
        }
        // Copied once because the groups are read several times below, and a lazy sequence would
        // run again on each read.
        var given = groups.ToList();
        if (given.Any(group => group == null))
        {
            throw new ArgumentException("A group is null.", nameof(groups));
        }
        // This counts the groups as given, before empty ones are dropped, so three groups throw
        // even when two of them are empty.
        if (given.Count > MaximumGroups)
        {
            throw new ArgumentException($"The editor is split in at most {MaximumGroups} groups.",
                nameof(groups));
        }
        var kept = new List<SessionTabGroup>();
        // Stays 0 when the focused index is negative, out of range or on an empty group, so the
        // focus then falls on the first group kept.
        var position = 0;
        for (var index = 0; index < given.Count; index++)
        {
            // An empty group is skipped, but index still counts the given groups, so focusedGroup
            // refers to the given order.
            if (given[index].Tabs.Count == 0)
            {
                continue;
            }
            // Taken before the Add, so position is the index the focused group gets in kept. For
            // example, [empty, A] with focus 1 gives kept [A] and position 0.
            if (index == focusedGroup)
            {
                position = kept.Count;
            }
            kept.Add(given[index]);
        }
        // With no tab anywhere, the result is the single empty group with focus 0, like Fresh, but
        // the given orientation and tool window state are kept.
        return kept.Count == 0
            ? new(toolWindowOpen, [SessionTabGroup.Empty], 0, orientation)
            : new(toolWindowOpen, kept, position, orientation);
    }
}
