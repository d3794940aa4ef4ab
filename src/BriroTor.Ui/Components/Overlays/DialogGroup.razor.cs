namespace BriroTor.Ui.Components.Overlays;

// A global id: the header's <h3> carries it, and a static counter isn't
// guaranteed unique once more than one set is on the page.
public sealed partial class DialogGroup : ComponentBase
{
	/// <summary>
	/// A fresh Guid per group, since the h3 id must be unique across every dialog on the page.
	/// </summary>
	private readonly string _id = $"dialog-group-{Guid.NewGuid():N}";

	[Parameter, EditorRequired] public required string Title { get; set; }
	[Parameter] public RenderFragment? ChildContent { get; set; }
}
