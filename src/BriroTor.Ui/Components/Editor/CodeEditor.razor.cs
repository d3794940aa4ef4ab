using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Components.Editor;

/// <summary>
/// A code editor: several lines of text in the code font, tagged with the <see cref="Language"/> it
/// is read in. Read-only, it shows a message's value; editable, it takes one, and Ctrl or Cmd with
/// Enter submits it.
/// </summary>
public sealed class CodeEditor : ComponentBase
{
    private ElementReference _area;

    /// <summary>The text.</summary>
    [Parameter]
    public string? Value { get; set; }

    /// <summary>Fires on every keystroke with the whole text.</summary>
    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    /// <summary>Shows the text without letting it change.</summary>
    [Parameter]
    public bool ReadOnly { get; set; }

    /// <summary>The language the text is read in.</summary>
    [Parameter]
    public CodeLanguage Language { get; set; }

    /// <summary>The editor's accessible name.</summary>
    [Parameter, EditorRequired]
    public required string Label { get; set; }

    /// <summary>Marks the text refused.</summary>
    [Parameter]
    public bool Invalid { get; set; }

    /// <summary>Fires on Ctrl or Cmd with Enter, the keyboard's way to submit what was typed.</summary>
    [Parameter]
    public EventCallback OnSubmit { get; set; }

    /// <summary>Moves the keyboard focus into the editor; only valid after the first render.</summary>
    public Task FocusAsync() => _area.FocusAsync().AsTask();

    private string LanguageClass => Language == CodeLanguage.Json ? "code-editor-json" : "code-editor-plain";

    private Task TypeAsync(ChangeEventArgs typed) =>
        ValueChanged.InvokeAsync(typed.Value?.ToString() ?? string.Empty);

    private Task PressAsync(KeyboardEventArgs pressed) =>
        pressed.Key == "Enter" && (pressed.CtrlKey || pressed.MetaKey) && !ReadOnly
            ? OnSubmit.InvokeAsync()
            : Task.CompletedTask;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "textarea");
        builder.AddAttribute(1, "class",
            "code-editor " + LanguageClass + " " + (Invalid ? "code-editor-invalid" : null));
        builder.AddAttribute(2, "value", Value);
        builder.AddAttribute(3, "readonly", ReadOnly);
        builder.AddAttribute(4, "spellcheck", "false");
        builder.AddAttribute(5, "aria-label", Label);
        builder.AddAttribute(6, "aria-multiline", "true");
        builder.AddAttribute(7, "aria-invalid", Invalid ? "true" : null);
        builder.AddAttribute(8, "data-language", Language.ToString().ToLowerInvariant());
        builder.AddAttribute(9, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, TypeAsync));
        builder.AddAttribute(10, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, PressAsync));
        builder.AddElementReferenceCapture(11, area => _area = area);
        builder.CloseElement();
    }
}
