using System;
using System.Collections.Generic;
using System.Linq;

namespace BriroTor.Ui.Screens.Cluster;

internal sealed class EditorGroup
{
    public required int Id { get; init; }
    public string? Selected { get; set; }

    // The group's outlet inside the editor area.
    public string ElementId => $"cluster-editor-group-{Id}";

    // The trigger the outlet is wired to — unique per group, so a tab of this
    // group never matches the panels of another group.
    public string PanelOf(OpenTab tab) => Id == 0 ? tab.Panel : $"{tab.Panel}-in-{Id}";
    public List<OpenTab> Tabs { get; } = [];

    public int IndexOf(string key) => Tabs.FindIndex(tab => tab.Key == key);

    public void Open(OpenTab tab)
    {
        // An already open key keeps its place and its first tab object, and is only selected.
        if (IndexOf(tab.Key) < 0) Tabs.Add(tab);
        Selected = tab.Key;
    }

    public bool Close(string key)
    {
        var index = IndexOf(key);
        // An unknown key changes nothing.
        if (index < 0) return false;

        Tabs.RemoveAt(index);
        if (Selected == key)
        {
            // Select the left neighbour of the closed tab, or the new first tab when the first one
            // closed; closing index 2 of four selects index 1.
            Selected = Tabs.Count == 0 ? null : Tabs[Math.Max(index - 1, 0)].Key;
        }

        return true;
    }
}

// One breadcrumb level: the node it points back to, and the text shown.
public sealed record ExplorerLevel
{
    public required string Node { get; init; }
    public required string Text { get; init; }
}

public sealed record GroupDeletion
{
    public required string Group { get; init; }

    public required bool AskedOutside { get; init; }
}
