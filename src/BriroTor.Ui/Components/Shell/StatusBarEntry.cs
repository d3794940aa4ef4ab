using Microsoft.AspNetCore.Components;

namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// Declarative description of one status cell.
/// </summary>
public sealed record StatusBarEntry
{
    public required string Key { get; init; }
    public required string Text { get; init; }
    /// <summary>
    /// Left unset, this is the default EventCallback, which has no delegate.
    /// </summary>
    public EventCallback OnClick { get; init; }
    public bool Popup { get; init; }
}
