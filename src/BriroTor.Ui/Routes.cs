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

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "p");
		__builder.AddAttribute(1, "class", "not-found");
		// The resource key is "NotFound_Text"; a missing key shows that name instead.
		__builder.AddContent(2, Text[nameof(NotFound) + "_Text"].Value);
		__builder.CloseElement();
	}
}

public class Routes : ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<Router>(0);
		__builder.AddComponentParameter(1, "AppAssembly", typeof(Routes).Assembly);
		// Unmatched routes render NotFound, whose message comes from the localizer.
		__builder.AddComponentParameter(2, "NotFoundPage", typeof(NotFound));
		// Sequence numbers continue from the outer builder and must stay fixed per position so the
		// diff matches frames across renders.
		__builder.AddAttribute(3, "Found", (RenderFragment<RouteData>)((RouteData route) => (__builder2) =>
		{
			__builder2.OpenComponent<RouteView>(4);
			__builder2.AddComponentParameter(5, "RouteData", route);
			__builder2.CloseComponent();
			__builder2.AddMarkupContent(6, "\n        ");
			__builder2.OpenComponent<FocusOnNavigate>(7);
			__builder2.AddComponentParameter(8, "RouteData", route);
			// After each navigation, focus moves to the page's first h1.
			__builder2.AddComponentParameter(9, "Selector", "h1");
			__builder2.CloseComponent();
		}));
		__builder.CloseComponent();
	}
}
