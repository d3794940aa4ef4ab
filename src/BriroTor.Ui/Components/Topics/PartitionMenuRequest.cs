using BriroTor.Ui.Components.Overlays;

namespace BriroTor.Ui.Components.Topics;

/// <summary>Request to open a menu listing partitions at a popup origin.</summary>
public sealed record PartitionMenuRequest
{
    /// <summary>
    /// Record equality compares this list by reference, not by contents.
    /// </summary>
    public required IReadOnlyList<int> Partitions { get; init; }
    public required PopupOrigin Origin { get; init; }
}
