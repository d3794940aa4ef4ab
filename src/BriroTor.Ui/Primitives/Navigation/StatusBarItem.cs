using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Primitives.Navigation;

public enum StatusBarItemKind
{
    /// <summary>
    /// A status-bar widget: an icon, a reading, an indicator.
    /// </summary>
    StatusBar,

    /// <summary>
    /// A breadcrumb segment: a file or folder on the path.
    /// </summary>
    Breadcrumb,
}

/// <summary>
/// A segment of the shell's lower bar: a breadcrumb or a status-bar
/// widget. With <see cref="OnClick"/>, the item is a button that can take
/// focus and may open a popup; without, it is a plain indicator.
/// </summary>
public sealed class StatusBarItem : ComponentBase
{
    private ElementReference _element;

    [Parameter, EditorRequired]
    public required string Text { get; set; }

    [Parameter]
    public StatusBarItemKind Kind { get; set; }

    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public EventCallback OnClick { get; set; }

    [Parameter]
    public bool Popup { get; set; }

    /// <summary>
    /// Marks the open item: the selected look and, for a popup trigger,
    /// aria-expanded.
    /// </summary>
    [Parameter]
    public bool Selected { get; set; }

    /// <summary>
    /// Anything not a breadcrumb, including an unknown enum value, takes the widget look.
    /// </summary>
    private string Shape => Kind == StatusBarItemKind.Breadcrumb
        ? "status-bar-breadcrumb" : "status-bar-widget";

    /// <summary>
    /// Only the button form is focusable; focusing a plain indicator does nothing instead of
    /// failing on an unset reference.
    /// </summary>
    public ValueTask FocusAsync() => OnClick.HasDelegate
        ? _element.FocusAsync() : ValueTask.CompletedTask;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The element shape follows whether a handler is bound, so binding or unbinding OnClick
        // swaps button and span.
        if (OnClick.HasDelegate)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "id", Id);
            builder.AddAttribute(2, "type", "button");
            builder.AddAttribute(3, "class",
                $"status-bar-item status-bar-item-action {Shape} {(Selected ? "status-bar-item-selected" : null)}");

            // Only a popup trigger announces a menu and its state.
            builder.AddAttribute(4, "aria-haspopup", Popup ? "menu" : null);
            // Without Popup both attributes are null and left out, so a plain action is not
            // announced as a menu.
            builder.AddAttribute(5, "aria-expanded",
                Popup ? Selected ? "true" : "false" : null);
            builder.AddAttribute(6, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddElementReferenceCapture(8, value => _element = value);
            builder.AddContent(9, Text);
            builder.CloseElement();
            return;
        }

        builder.OpenElement(10, "span");
        builder.AddAttribute(11, "id", Id);
        builder.AddAttribute(12, "class", $"status-bar-item {Shape}");
        builder.AddContent(14, Text);
        builder.CloseElement();
    }
}
