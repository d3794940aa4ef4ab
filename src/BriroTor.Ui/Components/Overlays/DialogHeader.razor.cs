/*
 * Header parameters: a border switch, child content and a title id.
 */
namespace BriroTor.Ui.Components.Overlays;

public sealed partial class DialogHeader : ComponentBase
{
	[Parameter] public bool Bordered { get; set; }
	/// <summary>
	/// Required, so every use of the header must supply an id.
	/// </summary>
	[Parameter, EditorRequired] public required string TitleId { get; set; }
	[Parameter] public RenderFragment? ChildContent { get; set; }
}
