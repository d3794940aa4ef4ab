/*
 * Keeps a connection's editor groups as a list with a focused index and a split orientation,
 * holding one or two groups: Reopen keeps at most two, Split adds a group only when none other
 * exists, and a group is removed only while two exist. Tab operations act on a group and then call
 * DropEmpty, which removes an emptied group and moves Focused so it still points at the same
 * group. Group ids come from a counter that Clear and Reopen reset.
 */
using BriroTor.Contracts.Sessions;

namespace BriroTor.Ui.Screens.Cluster;

// The split editor: every editor group of a connection, together with which one has focus. A group that ends up with no tabs is removed as long as another group is left.
internal sealed class EditorGroups
{
    /// <summary>
    /// Next group id to hand out; it restarts at 0 whenever the groups are rebuilt.
    /// </summary>
    private int _next;

    private readonly List<EditorGroup> _groups = [];

    public EditorGroups() => Clear();

    public IReadOnlyList<EditorGroup> All => _groups;

    public int Focused { get; private set; }

    public SplitOrientation Orientation { get; private set; }

    public EditorGroup Current => _groups[Focused];

    public bool IsSplit => _groups.Count > 1;

    public bool IsEmpty => _groups.All(static group => group.Tabs.Count is 0);

    public IEnumerable<(EditorGroup Group, OpenTab Tab)> Tabs =>
        _groups.SelectMany(static group => group.Tabs.Select(tab => (group, tab)));

    public void Clear()
    {
        _groups.Clear();
        _next = 0;
        _groups.Add(NewGroup());
        Focused = 0;
        Orientation = SplitOrientation.Vertical;
    }

    // Put a connection back the way its user left it; duplicate tabs, empty groups and a selection that no longer exists are cleaned up here.
    public void Reopen(IReadOnlyList<(IReadOnlyList<OpenTab> Tabs, string? Selected)> groups, int focused, SplitOrientation orientation)
    {
        _groups.Clear();
        _next = 0;
        Focused = 0;
        Orientation = orientation;

        // Saved groups with no tabs are skipped and don't count toward the two kept; for saved
        // [empty, A, B, C] only A and B are kept.
        for (var i = 0; i < groups.Count && _groups.Count < 2; i++)
        {
            var (tabs, selected) = groups[i];
            var group = NewGroup();

            // The check runs while tabs are being added, so a key repeated in one saved group
            // keeps its first occurrence.
            foreach (var tab in tabs.Where(tab => group.IndexOf(tab.Key) < 0))
            {
                group.Tabs.Add(tab);
            }

            if (group.Tabs.Count is 0)
            {
                continue;
            }

            // A null or vanished selection falls back to the group's first tab.
            group.Selected = selected is not null && group.IndexOf(selected) >= 0 ? selected : group.Tabs[0].Key;

            if (i == focused)
            {
                // Focused is the position in the kept list, not the saved index; with saved
                // [empty, A] and focused 1, Focused becomes 0.
                Focused = _groups.Count;
            }

            _groups.Add(group);
        }

        if (_groups.Count is 0)
        {
            _groups.Add(NewGroup());
            Focused = 0;
        }
    }

    public bool Focus(int index)
    {
        // Refocusing the focused group also returns false, so callers such as Select ignore the
        // result.
        if (index < 0 || index >= _groups.Count || index == Focused)
        {
            return false;
        }

        Focused = index;
        return true;
    }

    public bool Focus(EditorGroup group) => Focus(_groups.IndexOf(group));

    // Every new tab arrives in the group that is being worked on.
    public void Open(OpenTab tab) => Current.Open(tab);

    public void Select(EditorGroup group, string key)
    {
        group.Selected = key;
        Focus(group);
    }

    // A closed tab takes its group with it once that group had nothing else in it.
    public bool Close(EditorGroup group, string key)
    {
        var removed = group.Close(key);
        DropEmpty();
        return removed;
    }

    public IReadOnlyList<(EditorGroup Group, OpenTab Tab)> CloseWhere(Func<OpenTab, bool> which)
    {
        // Snapshot first, because closing changes the tab lists being enumerated.
        var closed = Tabs.Where(each => which(each.Tab)).ToList();

        foreach (var (group, tab) in closed)
        {
            group.Close(tab.Key);
        }

        // DropEmpty removes only the first empty group found, so if both groups emptied one empty
        // group stays.
        DropEmpty();
        return closed;
    }

    public IReadOnlyList<OpenTab> CloseOthers(EditorGroup group, string key)
    {
        var closed = group.Tabs.Where(tab => tab.Key != key).ToList();

        group.Tabs.RemoveAll(tab => tab.Key != key);
        group.Selected = group.Tabs.Count is 0 ? null : key;
        Focus(group);
        return closed;
    }

    public bool Split(EditorGroup group, string key, SplitOrientation orientation)
    {
        var index = group.IndexOf(key);

        if (index < 0)
        {
            return false;
        }

        // Splitting an unsplit editor creates the second group; an existing second group just
        // receives a copy.
        var other = Other(group) ?? AddGroup();

        other.Open(group.Tabs[index] with { Written = null });
        Orientation = orientation;
        Focus(other);
        return true;
    }

    public bool Move(EditorGroup group, string key)
    {
        var index = group.IndexOf(key);

        if (index < 0 || Other(group) is not { } other)
        {
            return false;
        }

        var tab = group.Tabs[index];

        group.Close(key);
        other.Open(tab);
        Focus(other);
        DropEmpty();
        return true;
    }

    public EditorGroup? Other(EditorGroup group) => _groups.FirstOrDefault(each => !ReferenceEquals(each, group));

    private EditorGroup AddGroup()
    {
        var group = NewGroup();
        _groups.Add(group);
        return group;
    }

    private void DropEmpty()
    {
        if (!IsSplit || _groups.FirstOrDefault(group => group.Tabs.Count is 0) is not { } empty)
        {
            return;
        }

        var current = Current;
        _groups.Remove(empty);
        // With groups [A, B] and B focused, removing A leaves B at index 0, so Focused becomes 0.
        Focused = ReferenceEquals(current, empty) ? 0 : _groups.IndexOf(current);
    }

    private EditorGroup NewGroup() => new() { Id = _next++ };
}
