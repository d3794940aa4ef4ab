/*
 * Builds the routing root in code: Router finds routable components in the assembly holding
 * Routes, shows NotFound for unmatched paths, and renders each match through RouteView, then
 * FocusOnNavigate. NotFound renders one paragraph of localized text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using System.Reflection;

namespace BriroTor.Ui;

[Route("/not-found")]
public class NotFound : ComponentBase
{
	[Inject] private IStringLocalizer<NotFound> Text { get; set; } = default!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "p");
		builder.AddAttribute(1, "class", "not-found");
		// The resource key is the class name plus "_Text", so renaming the class changes which key
		// the resources must supply.
		builder.AddContent(2, Text[nameof(NotFound) + "_Text"].Value);
		builder.CloseElement();
	}
}

public class Routes : ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<Router>(0);
		builder.AddComponentParameter(1, "AppAssembly", typeof(Routes).Assembly);
		builder.AddComponentParameter(2, "NotFoundPage", typeof(NotFound));
		builder.AddAttribute(3, "Found", (RenderFragment<RouteData>)((RouteData route) => (content) =>
		{
			content.OpenComponent<RouteView>(4);
			content.AddComponentParameter(5, "RouteData", route);
			content.CloseComponent();
			content.AddMarkupContent(6, "\n        ");
			content.OpenComponent<FocusOnNavigate>(7);
			content.AddComponentParameter(8, "RouteData", route);
			// After each navigation, focus moves to the first element matching h1.
			content.AddComponentParameter(9, "Selector", "h1");
			content.CloseComponent();
		}));
		builder.CloseComponent();
	}
}
