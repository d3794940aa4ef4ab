/*
 * Renders the toolbar button that opens the connections popup: a project icon, then the current
 * connection's name and a down chevron. The parent owns the open state. It passes Expanded to set
 * aria-expanded and handles OnClick. It can call FocusAsync to return focus to the button, which
 * works once a render has captured the element.
 */
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Components.Shell;

// The connections dropdown: a ProjectIcon face, the current connection's name, a chevron.
public sealed class ConnectionDropdown : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to each element this component opens itself, so styles keyed
    /// on it reach them; elements rendered inside ProjectIcon and Icon don't get it.
    /// </summary>
    private const string CssScope = "b-y95q7fg6v2";

    /// <summary>The button's id.</summary>
    [Parameter, EditorRequired] public required string Id { get; set; }
    [Parameter, EditorRequired] public required string Name { get; set; }
    [Parameter, EditorRequired] public required string Initials { get; set; }
    [Parameter, EditorRequired] public required ProjectColor Color { get; set; }
    [Parameter, EditorRequired] public required string Label { get; set; }

    /// <summary>Whether the popup is open; drives aria-expanded.</summary>
    [Parameter] public bool Expanded { get; set; }
    [Parameter] public EventCallback OnClick { get; set; }

    private ElementReference _element;

    /// <summary>Moves keyboard focus to the button.</summary>
    public ValueTask FocusAsync() => _element.FocusAsync();

    /// <summary>
    /// The sequence numbers are fixed literals that the renderer's diffing relies on, so keep them
    /// constant and in source order when adding or moving calls.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "id", Id);
        builder.AddAttribute(2, "type", "button");
        builder.AddAttribute(3, "class", "connection-dropdown");
        builder.AddAttribute(4, "aria-haspopup", "menu");
        builder.AddAttribute(5, "aria-expanded", Expanded ? "true" : "false");
        builder.AddAttribute(6, "aria-label", Label);
        // Wraps the parameterless OnClick so it fits the click event; the mouse details are not
        // passed on.
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        builder.AddAttribute(8, CssScope);
        // Fills _element on each render; before the first render it holds a default reference, so
        // FocusAsync has nothing to focus.
        builder.AddElementReferenceCapture(9, element => _element = element);

        builder.OpenElement(10, "span");
        builder.AddAttribute(11, "class", "connection-dropdown-face");
        builder.AddAttribute(12, CssScope);
        builder.OpenComponent<ProjectIcon>(13);
        builder.AddComponentParameter(14, "Initials", Initials);
        builder.AddComponentParameter(15, "Color", Color);
        builder.CloseComponent();
        builder.AddMarkupContent(16, "\n        ");

        // The text span, which holds the name and the chevron, is nested inside the face span
        // after the icon; the face span closes just before the button does.
        builder.OpenElement(17, "span");
        builder.AddAttribute(18, "class", "connection-dropdown-text");
        builder.AddAttribute(19, CssScope);
        builder.OpenElement(20, "span");
        builder.AddAttribute(21, "class", "connection-dropdown-name");
        builder.AddAttribute(22, CssScope);
        builder.AddContent(23, Name);
        builder.CloseElement();
        builder.AddMarkupContent(24, "\n            ");
        builder.OpenComponent<Icon>(25);
        builder.AddComponentParameter(26, "Name", "general/chevronDown");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
