/*
 * Renders a button that shows a label and the text of the selected option, and opens a listbox
 * Popup placed from the button's Id. Open state lives only in _open: a click toggles it, ArrowDown
 * sets it, and choosing an option or closing the popup clears it. Each handler is an EventCallback
 * bound to this component, so Blazor re-renders after it runs and the popup appears or disappears.
 * Choosing does not change Value here; it raises ValueChanged with the option's key, and the
 * parent must pass the new Value back before the button text and check mark update.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Icons;

namespace BriroTor.Ui.Components.Shell;

public sealed class ToolbarDropdown : ComponentBase
{
    private const string ScopeId = "b-j33gv4a9w6";

    private bool _open;

    [Parameter, EditorRequired] public required string Id { get; set; }
    [Parameter, EditorRequired] public required string Label { get; set; }
    [Parameter, EditorRequired] public required IReadOnlyList<ToolbarDropdownOption> Options { get; set; }
    [Parameter] public string? Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    /// <summary>
    /// First option whose Key equals Value. When nothing matches, the value span renders empty.
    /// </summary>
    private ToolbarDropdownOption? Chosen =>
        Options.FirstOrDefault(option => option.Key == Value);

    /// <summary>
    /// Rebuilt on every render while the popup is open. Every option whose key equals Value is
    /// marked checked, so duplicate keys can show several checks while the button shows only the
    /// first match.
    /// </summary>
    private IReadOnlyList<PopupCell> Cells
    {
        get
        {
            var cells = new List<PopupCell>();
            cells.AddRange(Options.Select(option => (PopupCell)new PopupLine
            {
                Key = option.Key,
                Label = option.Text,
                Checked = option.Key == Value,
            }));

            return cells;
        }
    }

    private void Toggle() => _open = !_open;

    private void Press(KeyboardEventArgs pressed)
    {
        // ArrowDown only opens the popup, never closes it, and all other keys are ignored.
        if (pressed.Key == "ArrowDown") _open = true;
    }

    private Task ChooseAsync(PopupLine line)
    {
        // Cleared before ValueChanged is raised, so the popup closes whatever the parent does with
        // the key.
        _open = false;
        return ValueChanged.InvokeAsync(line.Key);
    }

    private void Close() => _open = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "id", Id);
        builder.AddAttribute(2, "type", "button");
        builder.AddAttribute(3, "class", "toolbar-dropdown");
        builder.AddAttribute(4, "aria-haspopup", "listbox");
        // Written as the strings "true" and "false" because a bool false would drop the attribute
        // entirely.
        builder.AddAttribute(5, "aria-expanded", _open ? "true" : "false");
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
        builder.AddAttribute(7, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, Press));
        builder.AddAttribute(8, ScopeId);

        builder.OpenElement(9, "span");
        builder.AddAttribute(10, "class", "toolbar-dropdown-content");
        builder.AddAttribute(11, ScopeId);

        builder.OpenElement(12, "span");
        builder.AddAttribute(13, "class", "toolbar-dropdown-texts");
        builder.AddAttribute(14, ScopeId);

        builder.OpenElement(15, "span");
        builder.AddAttribute(16, "class", "toolbar-dropdown-label");
        builder.AddAttribute(17, ScopeId);
        builder.AddContent(18, Label);
        builder.CloseElement();

        builder.AddMarkupContent(19, "\n            ");

        builder.OpenElement(20, "span");
        builder.AddAttribute(21, "class", "toolbar-dropdown-value");
        builder.AddAttribute(22, ScopeId);
        builder.AddContent(23, Chosen?.Text);
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(24, "\n        ");

        builder.OpenComponent<Icon>(25);
        builder.AddComponentParameter(26, "Name", "general/chevronDown");
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        // The Popup is a sibling placed after the button and exists only while _open is true, so a
        // new instance is created each time it opens.
        if (_open)
        {
            builder.OpenComponent<Popup>(27);
            builder.AddComponentParameter(28, "Cells", Cells);
            builder.AddComponentParameter(29, "Label", Label);
            builder.AddComponentParameter(30, "Listbox", true);
            builder.AddComponentParameter(31, "Resizable", true);
            builder.AddComponentParameter(32, "Origin", PopupOrigin.Beside(Id));
            builder.AddComponentParameter(33, "OnChoose", EventCallback.Factory.Create<PopupLine>(this, ChooseAsync));
            builder.AddComponentParameter(34, "OnClose", EventCallback.Factory.Create(this, Close));
            builder.CloseComponent();
        }
    }
}
