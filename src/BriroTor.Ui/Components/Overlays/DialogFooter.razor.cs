/*
 * Footer parameters: a border switch, main content, and a separate Start slot.
 */
namespace BriroTor.Ui.Components.Overlays;

public sealed partial class DialogFooter : ComponentBase
{
	[Parameter] public bool Bordered { get; set; }
	[Parameter] public RenderFragment? ChildContent { get; set; }
	[Parameter] public RenderFragment? Start { get; set; }
}
