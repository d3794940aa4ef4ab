/*
 * Renders a question alert about a host key: the title names the host, the body shows the
 * fingerprint, and two buttons follow. Any way out, whether the alert's own cancel or the Cancel
 * button, raises OnCancel, while the primary button raises OnTrust. Strings come from the injected
 * localizer, with host and fingerprint passed as format arguments.
 */
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Actions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Connections;

/// <summary>
/// Asks whether to keep a host's key before connecting.
/// </summary>
public sealed class HostKeyQuestion : ComponentBase
{
	/// <summary>The host and fingerprint to trust.</summary>
	[Parameter, EditorRequired]
	public required BriroTor.Contracts.Clusters.HostKeyView HostKey { get; set; }

	/// <summary>Raised with the host and fingerprint to trust.</summary>
	[Parameter]
	public EventCallback<BriroTor.Contracts.Clusters.HostKeyView> OnTrust { get; set; }

	[Parameter]
	public EventCallback OnCancel { get; set; }

	[Inject]
	private IStringLocalizer<HostKeyQuestion> Text { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<Alert>(0);
		builder.AddComponentParameter(1, "Kind", AlertKind.Question);
		builder.AddComponentParameter(2, "Title", Text["HostKeyQuestion_Title", HostKey.Host].Value);
		// The alert's own dismissal goes to the same OnCancel as the Cancel button, so the parent
		// sees one outcome for both.
		builder.AddComponentParameter(3, "OnCancel", EventCallback.Factory.Create(this, OnCancel));
		builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
		{
			content.AddContent(5, Text["HostKeyQuestion_Text", HostKey.Fingerprint].Value);
		}));
		builder.AddAttribute(6, "Buttons", (RenderFragment)(buttons =>
		{
			// Sequence numbers stay fixed literals per source position so the renderer can diff
			// renders; don't compute them.
			buttons.OpenComponent<Button>(7);
			buttons.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create(this, OnCancel));
			buttons.AddAttribute(9, "ChildContent", (RenderFragment)(label =>
			{
				label.AddContent(10, Text["HostKeyQuestion_Cancel"].Value);
			}));
			buttons.CloseComponent();
			buttons.AddMarkupContent(11, "\n        ");
			buttons.OpenComponent<Button>(12);
			buttons.AddComponentParameter(13, "Variant", ButtonVariant.Primary);
			// Hands back the HostKey parameter itself, so the parent gets exactly the host and
			// fingerprint that were shown.
			buttons.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create(this, () => OnTrust.InvokeAsync(HostKey)));
			buttons.AddAttribute(15, "ChildContent", (RenderFragment)(label =>
			{
				label.AddContent(16, Text["HostKeyQuestion_Connect"].Value);
			}));
			buttons.CloseComponent();
		}));
		builder.CloseComponent();
	}
}
