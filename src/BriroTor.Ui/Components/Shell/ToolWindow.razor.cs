/*
 * Builds a labelled panel section by hand with RenderTreeBuilder. The section holds a header with
 * the title, optional Toolbar content and an optional options button, followed by a content area
 * for ChildContent. Placement and Maximized choose CSS classes, Size becomes a CSS custom
 * property, and Hidden sets the hidden attribute. User actions go back to the parent through
 * EventCallbacks: Escape pressed inside the panel, a double-click on the header, and a click on
 * the options button.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using BriroTor.Ui.Primitives.Actions;

namespace BriroTor.Ui.Components.Shell;

public sealed class ToolWindow : ComponentBase
{
    /// <summary>
    /// Added as a bare attribute name on every element this component renders, so all of them carry
    /// the same marker.
    /// </summary>
    private const string ScopeId = "b-64igj792kh";

    [Parameter] public string? Id { get; set; }
    [Parameter] public ToolWindowPlacement Placement { get; set; }
    [Parameter] public int? Size { get; set; }
    [Parameter] public bool Maximized { get; set; }
    [Parameter] public bool Hidden { get; set; }
    [Parameter, EditorRequired] public required string Title { get; set; }
    [Parameter] public RenderFragment? Toolbar { get; set; }
    [Parameter] public EventCallback OnOptions { get; set; }
    [Parameter] public EventCallback OnHeaderDoubleClick { get; set; }
    [Parameter] public EventCallback OnEscape { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Inject] private IStringLocalizer<ToolWindow> Text { get; set; } = default!;

    /// <summary>
    /// Null when Id is null, and then the options span gets no id attribute. OptionsIdOf is static
    /// so other code can derive the same id; for example, "files" gives "files-options".
    /// </summary>
    public string? OptionsId => Id is null ? null : OptionsIdOf(Id);
    public static string OptionsIdOf(string id) => id + "-options";

    private string PlacementClass => Placement switch
    {
        ToolWindowPlacement.Right => "tool-window-right",
        ToolWindowPlacement.Bottom => "tool-window-bottom",
        ToolWindowPlacement.Floating => "tool-window-floating",
        _ => "tool-window-left",
    };

    /// <summary>
    /// Bottom panels set their height and all others their width, so Size 320 with Bottom gives
    /// "--tool-window-height: 320px". A null Size yields null, and then no style attribute is
    /// written.
    /// </summary>
    private string? SizeStyle =>
        Size is { } size
            ? string.Create(CultureInfo.InvariantCulture,
                $"{(Placement == ToolWindowPlacement.Bottom ? "--tool-window-height" : "--tool-window-width")}: {size}px")
            : null;

    /// <summary>
    /// Keydown events bubbling up from anything inside the panel arrive here. Only Escape is
    /// forwarded, and every other key completes at once.
    /// </summary>
    private Task PressAsync(KeyboardEventArgs args) =>
        args.Key == "Escape" ? OnEscape.InvokeAsync() : Task.CompletedTask;

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders. Each
    /// one must stay unique and unchanged when this code is edited.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "id", Id);
        // Bottom plus Maximized gives "tool-window tool-window-bottom tool-window-maximized". When
        // the panel is not maximized, the string ends in a space.
        builder.AddAttribute(2, "class", "tool-window " + PlacementClass + " " + (Maximized ? "tool-window-maximized" : null));
        builder.AddAttribute(3, "style", SizeStyle);
        builder.AddAttribute(4, "aria-label", Title);
        // Blazor writes a boolean attribute only when it is true, so a false Hidden leaves the
        // section shown.
        builder.AddAttribute(5, "hidden", Hidden);
        builder.AddAttribute(6, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, PressAsync));
        builder.AddAttribute(7, ScopeId);

        builder.OpenElement(8, "header");
        builder.AddAttribute(9, "class", "tool-window-header");
        builder.AddAttribute(10, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnHeaderDoubleClick));
        builder.AddAttribute(11, ScopeId);

        builder.OpenElement(12, "h2");
        builder.AddAttribute(13, "class", "tool-window-title");
        builder.AddAttribute(14, ScopeId);
        builder.AddContent(15, Title);
        builder.CloseElement();

        builder.AddMarkupContent(16, "\n        ");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "tool-window-actions");
        // Keeps double-clicks on toolbar buttons from bubbling up to the header and firing
        // OnHeaderDoubleClick.
        builder.AddEventStopPropagationAttribute(19, "ondblclick", true);
        builder.AddAttribute(20, ScopeId);
        builder.AddContent(21, Toolbar);

        // The options button is rendered only when the parent has bound OnOptions.
        if (OnOptions.HasDelegate)
        {
            builder.OpenElement(22, "span");
            builder.AddAttribute(23, "id", OptionsId);
            builder.AddAttribute(24, "class", "tool-window-options");
            builder.AddAttribute(25, ScopeId);

            builder.OpenComponent<ToolbarButton>(26);
            builder.AddComponentParameter(27, "Icon", "general/moreVertical");
            builder.AddComponentParameter(28, "Label", Text["ToolWindow_Options"].Value);
            builder.AddComponentParameter(29, "aria-haspopup", "menu");
            builder.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create(this, OnOptions));
            builder.CloseComponent();

            builder.CloseElement();
        }

        // Closes the actions div first, then the header.
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(31, "\n    ");

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "tool-window-content");
        builder.AddAttribute(34, ScopeId);
        builder.AddContent(35, ChildContent);
        builder.CloseElement();

        builder.CloseElement();
    }
}
