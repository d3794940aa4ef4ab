using BriroTor.Contracts.Connections;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Connections;

/// <summary>
/// One connection row in the start-page list.
///
/// The row is a list option: clicking it selects the connection,
/// double-clicking connects. The more button on the right — and, over the row,
/// a right-click anywhere — selects the row and opens its actions menu.
/// </summary>
public sealed class ConnectionListItem : ComponentBase
{
	/// <summary>
	/// Added to every element this component renders, so the row's scoped styles reach its markup.
	/// </summary>
	private const string ScopeAttribute = "b-oii9bnj4h7";

	/// <summary>DOM id, so its menu can anchor beside it.</summary>
	[Parameter, EditorRequired]
	public required string Id { get; set; }

	[Parameter, EditorRequired]
	public required string Name { get; set; }

	/// <summary>Where the connection lives, shown under its name.</summary>
	[Parameter, EditorRequired]
	public required string Path { get; set; }

	/// <summary>Letters standing in for the connection's icon.</summary>
	[Parameter, EditorRequired]
	public required string Initials { get; set; }

	/// <summary>The icon tile's palette.</summary>
	[Parameter, EditorRequired]
	public required ProjectColor Color { get; set; }

	/// <summary>The secrets the store still needs before it will connect; none
	/// means there is nothing left to supply.</summary>
	[Parameter]
	public IReadOnlyList<ConnectionField> MissingSecrets { get; set; } = [];

	[Parameter]
	public bool Favorite { get; set; }

	[Parameter]
	public bool Selected { get; set; }

	/// <summary>When set, a spinner takes the more button's place — the store
	/// is connecting to this one.</summary>
	[Parameter]
	public bool Busy { get; set; }

	[Parameter]
	public EventCallback OnSelect { get; set; }

	[Parameter]
	public EventCallback OnOpen { get; set; }

	/// <summary>
	/// Opens the actions menu. The location selects where it anchors: the more
	/// button hands back <see cref="PopupOrigin.Beside" /> so the menu opens at
	/// its foot, and the row hands back <see cref="PopupOrigin.At" /> the
	/// cursor, the place a right-click asks for.
	/// </summary>
	[Parameter]
	public EventCallback<PopupOrigin> OnMenu { get; set; }

	[Inject]
	private IStringLocalizer<ConnectionListItem> Text { get; set; } = null!;

	/// <summary>
	/// Stable id of the more button's wrapper; the menu anchors to it, so it must stay unique as
	/// long as Id is unique.
	/// </summary>
	private string MoreId => Id + "-more";

	/// <summary>Right-click: select, then open at the cursor.</summary>
	private async Task OpenAtAsync(MouseEventArgs pressed)
	{
		// Select first so the menu always acts on the row it was opened from, even if another row
		// was selected.
		await OnSelect.InvokeAsync();
		await OnMenu.InvokeAsync(PopupOrigin.At(pressed.ClientX, pressed.ClientY));
	}

	/// <summary>
	/// More button: select, then open the menu beside the button.
	/// </summary>
	private async Task OpenBesideAsync()
	{
		await OnSelect.InvokeAsync();
		await OnMenu.InvokeAsync(PopupOrigin.Beside(MoreId));
	}

	/// <summary>
	/// Sequence numbers are fixed per call site and must not change between renders; each branch of
	/// a conditional uses its own range so the diff can match elements.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "li");
		builder.AddAttribute(1, "id", Id);
		// Unselected rows render a trailing space in the class list, which the browser ignores.
		builder.AddAttribute(2, "class", "connection-list-item " + (Selected ? "connection-list-item-selected" : null));
		builder.AddAttribute(3, "role", "option");
		builder.AddAttribute(4, "aria-selected", Selected ? "true" : "false");
		// A null value omits the attribute, so it appears only while connecting.
		builder.AddAttribute(5, "aria-busy", Busy ? "true" : null);
		builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSelect));
		builder.AddAttribute(7, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOpen));
		builder.AddAttribute(8, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, OpenAtAsync));
		// Keeps the browser's own context menu from opening over ours.
		builder.AddEventPreventDefaultAttribute(9, "oncontextmenu", true);
		builder.AddAttribute(10, ScopeAttribute);

		builder.OpenElement(11, "span");
		builder.AddAttribute(12, "class", "connection-list-item-cell");
		builder.AddAttribute(13, ScopeAttribute);

		builder.OpenComponent<ProjectIcon>(14);
		builder.AddComponentParameter(15, "Initials", Initials);
		builder.AddComponentParameter(16, "Color", Color);
		builder.CloseComponent();
		builder.AddMarkupContent(17, "\n        ");

		builder.OpenElement(18, "span");
		builder.AddAttribute(19, "class", "connection-list-item-text");
		builder.AddAttribute(20, ScopeAttribute);

		builder.OpenElement(21, "span");
		builder.AddAttribute(22, "class", "connection-list-item-title");
		builder.AddAttribute(23, ScopeAttribute);

		builder.OpenElement(24, "span");
		builder.AddAttribute(25, "class", "connection-list-item-name");
		builder.AddAttribute(26, ScopeAttribute);
		builder.AddContent(27, Name);
		builder.CloseElement();

		if (Favorite)
		{
			builder.OpenElement(28, "span");
			builder.AddAttribute(29, "class", "connection-list-item-favorite");
			builder.AddAttribute(30, ScopeAttribute);
			builder.OpenComponent<Icon>(31);
			builder.AddComponentParameter(32, "Name", "nodes/star");
			builder.CloseComponent();
			builder.CloseElement();
		}

		builder.CloseElement();
		builder.AddMarkupContent(33, "\n            ");

		builder.OpenElement(34, "span");
		builder.AddAttribute(35, "class", "connection-list-item-path");
		builder.AddAttribute(36, ScopeAttribute);
		builder.AddContent(37, Path);
		builder.CloseElement();
		builder.AddMarkupContent(38, "\n            ");

		// Always rendered; an empty list leaves nothing to supply.
		builder.OpenComponent<MissingSecretsHint>(39);
		builder.AddComponentParameter(40, "Fields", MissingSecrets);
		builder.CloseComponent();

		builder.CloseElement();

		// While busy the more button is absent, so neither its menu nor its anchor id exists; a
		// right-click on the row still opens the menu at the cursor.
		if (Busy)
		{
			builder.OpenElement(41, "span");
			builder.AddAttribute(42, "class", "connection-list-item-busy");
			builder.AddAttribute(43, ScopeAttribute);
			builder.OpenComponent<Loader>(44);
			builder.CloseComponent();
			builder.CloseElement();
		}
		else
		{
			builder.OpenElement(45, "span");
			builder.AddAttribute(46, "id", MoreId);
			builder.AddAttribute(47, "class", "connection-list-item-more");
			// Without these, clicking the more button would also select through the row, and a
			// quick double-click on it would connect.
			builder.AddEventStopPropagationAttribute(48, "onclick", true);
			builder.AddEventStopPropagationAttribute(49, "ondblclick", true);
			builder.AddAttribute(50, ScopeAttribute);
			builder.OpenComponent<ToolbarButton>(51);
			builder.AddComponentParameter(52, "Label", Text["ConnectionListItem_MoreActions"].Value);
			builder.AddComponentParameter(53, "Icon", "general/moreVertical");
			builder.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create(this, OpenBesideAsync));
			builder.CloseComponent();
			builder.CloseElement();
		}

		// Closes the cell span, then the list item.
		builder.CloseElement();
		builder.CloseElement();
	}
}
