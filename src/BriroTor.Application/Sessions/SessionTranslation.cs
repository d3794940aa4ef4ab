/*
 * Converts connection sessions between the domain model and the contract view. ViewOf flattens the
 * first tab group into the view's own Tabs and Selected, and puts the second group in Second only
 * when the session is split; SessionOf rebuilds one or two groups from that shape and passes them
 * to ConnectionSession.Of. The domain keeps a selected tab by key and the view keeps it by index,
 * so each direction maps one to the other.
 */
using BriroTor.Contracts.Sessions;
using BriroTor.Domain.Sessions;

namespace BriroTor.Application.Sessions;

internal static class SessionTranslation
{
    public static ConnectionSessionView ViewOf(ConnectionSession session)
    {
        // Groups[0] is read unchecked, so every session handed in needs at least one group;
        // Groups[1] is read only when IsSplit holds.
        var first = ViewOf(session.Groups[0]);
        return new ConnectionSessionView
        {
            ToolWindowOpen = session.ToolWindowOpen,
            Tabs = first.Tabs,
            Selected = first.Selected,
            Second = session.IsSplit ? ViewOf(session.Groups[1]) : null,
            FocusedGroup = session.FocusedGroup,
            Orientation = session.Orientation == SessionSplitOrientation.Horizontal
                ? SplitOrientation.Horizontal
                : SplitOrientation.Vertical
        };
    }

    public static ConnectionSession SessionOf(ConnectionSessionView view)
    {
        var first = GroupOf(view.Tabs, view.Selected, nameof(view));
        var groups = view.Second is { } second
            ? new[] { first, GroupOf(second.Tabs, second.Selected, nameof(view)) }
            : new[] { first };
        // Only the two named members map; any other value, such as a cast integer, throws instead
        // of picking a default.
        var orientation = view.Orientation switch
        {
            SplitOrientation.Vertical => SessionSplitOrientation.Vertical,
            SplitOrientation.Horizontal => SessionSplitOrientation.Horizontal,
            _ => throw new ArgumentOutOfRangeException(nameof(view), view.Orientation,
                "The orientation is neither of the two.")
        };
        // FocusedGroup is passed on as given, with no check here against the number of groups.
        return ConnectionSession.Of(view.ToolWindowOpen, groups, view.FocusedGroup, orientation);
    }

    private static TabGroupView ViewOf(SessionTabGroup group)
    {
        // The selected key's position among the tab keys becomes the index, and the first match
        // wins; a key not found gives -1, which turns into a null Selected. Example: keys a, b, c
        // with b selected give 1.
        var selected = group.Tabs.Select(static tab => tab.Key).ToList().IndexOf(group.Selected ?? string.Empty);
        return new TabGroupView
        {
            Tabs = [.. group.Tabs.Select(ViewOf)],
            Selected = selected < 0 ? null : selected
        };
    }

    private static SessionTabGroup GroupOf(IReadOnlyList<SessionTabView> tabs, int? selected, string name)
    {
        ArgumentNullException.ThrowIfNull(tabs, name);
        var restored = tabs.Select(TabOf).ToList();
        // Only an index inside the restored list selects a tab, and that tab's key is kept; a
        // null, negative or too large index leaves no selection instead of failing. Example: three
        // tabs with Selected 3 give null.
        var chosen = selected is { } position && position >= 0 && position < restored.Count
            ? restored[position].Key
            : null;
        return SessionTabGroup.Of(restored, chosen);
    }

    /// <summary>
    /// An unlisted topic section shows as Configuration.
    /// </summary>
    private static SessionTabView ViewOf(SessionTab tab) => tab switch
    {
        TopicSessionTab topic => new SessionTabView
        {
            Kind = SessionTabKind.Topic,
            Topic = topic.Topic,
            Section = topic.Section switch
            {
                TopicSessionSection.Messages => SessionSection.Messages,
                TopicSessionSection.Partitions => SessionSection.Partitions,
                _ => SessionSection.Configuration
            }
        },
        GroupSessionTab group => new SessionTabView { Kind = SessionTabKind.Group, Group = group.Group },
        MessageSessionTab message => new SessionTabView
        {
            Kind = SessionTabKind.Message,
            Topic = message.Topic,
            Partition = message.Partition,
            Offset = message.Offset
        },
        _ => throw new ArgumentOutOfRangeException(nameof(tab), tab,
            "The tab is of no kind a screen shows.")
    };

    private static SessionTab TabOf(SessionTabView tab)
    {
        if (tab is null)
        {
            throw new ArgumentException("A tab is null.", nameof(tab));
        }

        // Unlike the reverse mapping, which shows an unlisted section as Configuration, an unknown
        // section or kind throws here rather than being stored as something else.
        return tab.Kind switch
        {
            SessionTabKind.Topic => new TopicSessionTab
            {
                Topic = tab.Topic,
                Section = tab.Section switch
                {
                    SessionSection.Configuration => TopicSessionSection.Configuration,
                    SessionSection.Messages => TopicSessionSection.Messages,
                    SessionSection.Partitions => TopicSessionSection.Partitions,
                    _ => throw new ArgumentOutOfRangeException(nameof(tab), tab.Section,
                        "The view is none of the tab of a topic.")
                }
            },
            SessionTabKind.Group => new GroupSessionTab { Group = tab.Group },
            SessionTabKind.Message => new MessageSessionTab
            {
                Topic = tab.Topic,
                Partition = tab.Partition,
                Offset = tab.Offset
            },
            _ => throw new ArgumentOutOfRangeException(nameof(tab), tab.Kind, "The tab is of no kind the window keeps.")
        };
    }
}
