using System.Globalization;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Inputs;
using BriroTor.Contracts.Topics;

namespace BriroTor.Ui.Components.Topics;

/// <summary>
/// Search and hide-defaults above the table, with a count of what is shown
/// </summary>
/// <remarks>
/// Counted, because a table three rows tall buries the bottom ones, `0 of N` read twice instead
/// of the table reading blank
/// </remarks>
public sealed class ConfigFilterBar : ComponentBase, IAsyncDisposable
{
    const string TheScript = "./_content/BriroTor.Ui/Components/Topics/ConfigFilterBar.razor.js";
    const string TheScope = "b-xgcbvtdq1x";

    ElementReference _search;
    SearchField? _field;
    IJSObjectReference? _module;

    [Inject] IStringLocalizer<ConfigFilterBar> Text { get; set; } = null!;
    [Inject] IJSRuntime Scripts { get; set; } = null!;

    /// <summary>
    /// The filter in force, owned by the parent so nothing leaves the page on its own
    /// </summary>
    [Parameter]
    public ConfigFilter Value { get; set; } = ConfigFilter.None;

    /// <summary>
    /// What the filter is filtering, the counted line skipped while it is `null`
    /// </summary>
    [Parameter]
    public IReadOnlyList<ConfigEntryView>? Entries { get; set; }

    [Parameter] public EventCallback<ConfigFilter> ValueChanged { get; set; }

    /// <summary>
    /// The detail region the keys belong to, omitted where there is nothing behind them
    /// </summary>
    /// <remarks>
    /// What puts `Ctrl+F` on the page rather than in the webview
    /// </remarks>
    [Parameter] public string? Scope { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender && Scope is not null)
        {
            // The script is loaded only when there is a Scope, so _module stays null and
            // DisposeAsync has nothing to release otherwise
            _module = await Scripts.InvokeAsync<IJSObjectReference>("import", TheScript);
            // The wrapper div is passed because the element reference is captured on the div and
            // not inside SearchField
            await _module.InvokeVoidAsync("keep", _search, Scope);
        }
    }

    /// <summary>
    /// Leaving the grid for another read hands `Ctrl+F` back
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_module is not null)
        {
            // Release runs before DisposeAsync, since the module reference cannot be called once
            // it is disposed. If the host has already gone, both calls are dropped quietly
            try { await _module.InvokeVoidAsync("release", _search); await _module.DisposeAsync(); }
            catch (JSDisconnectedException) { }
        }
    }

    /// <summary>
    /// `Ctrl+F` and `⌘F`, lowercase and capital both, there is no shift
    /// </summary>
    /// <remarks>
    /// Focuses the search field; does nothing until the field has rendered
    /// </remarks>
    public Task FindAsync(KeyboardEventArgs pressed)
    {
        ArgumentNullException.ThrowIfNull(pressed);
        // Shift and Alt must both be up, and one of Meta or Ctrl down, so Ctrl+Shift+F and Alt+F
        // fall through untouched
        if (pressed is not { Key: "f" or "F", ShiftKey: false, AltKey: false } || (!pressed.MetaKey && !pressed.CtrlKey))
            return Task.CompletedTask;
        // _field is set only by the reference capture during render, so a key pressed before the
        // first render is ignored
        return _field is null ? Task.CompletedTask : _field.FocusAsync().AsTask();
    }

    /// <summary>
    /// Only Search changes through the `with` copy; the parent's ConfigFilter is never mutated, and
    /// nothing changes until the parent sends Value back
    /// </summary>
    Task SearchAsync(string search) => ValueChanged.InvokeAsync(Value with { Search = search });
    Task ToggleDefaultsAsync() => ValueChanged.InvokeAsync(Value with { HideDefaults = !Value.HideDefaults });

    // `null` while nothing is loaded or nothing is hidden
    string? Counted => Entries is not { } all
        ? null
        : Value.Apply(all) is var shown && shown.Count != all.Count
            ? Text["ConfigFilterBar_Counted", shown.Count.ToString(CultureInfo.CurrentCulture), all.Count.ToString(CultureInfo.CurrentCulture)]
            : null;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "config-filter-search");
        builder.AddAttribute(2, TheScope);
        builder.AddElementReferenceCapture(3, search => _search = search);
        builder.OpenComponent<SearchField>(4);
        builder.AddComponentParameter(5, "Flat", true);
        builder.AddComponentParameter(6, "Value", Value.Search);
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, SearchAsync));
        // The casts pick the localized string value, since the parameters expect a string and not
        // a LocalizedString
        builder.AddComponentParameter(8, "Placeholder", (string)Text["ConfigFilterBar_Search"]);
        builder.AddComponentParameter(9, "aria-label", Text["ConfigFilterBar_SearchLabel"]);
        builder.AddComponentReferenceCapture(10, field => _field = (SearchField)field);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n");

        builder.OpenComponent<ToolbarButton>(12);
        builder.AddComponentParameter(13, "Label", (string)Text["ConfigFilterBar_HideDefaults"]);
        builder.AddComponentParameter(14, "Icon", "general/hide");
        builder.AddComponentParameter(15, "Pressed", Value.HideDefaults);
        builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create(this, ToggleDefaultsAsync));
        builder.CloseComponent();

        var counted = Counted;
        if (counted is not null)
        {
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "config-filter-count");
            builder.AddAttribute(19, TheScope);
            builder.OpenComponent<Hint>(20);
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(content => content.AddContent(22, counted)));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
