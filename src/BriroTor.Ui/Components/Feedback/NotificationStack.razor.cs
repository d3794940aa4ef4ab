/*
 * Renders the items as a labelled section of Notification components, each keyed by its Id, and
 * passes each child's expand, collapse and close events up to the parent callbacks with that
 * item's Id. After every render it compares the current Ids with the previous set. On the first
 * render it imports a script module and starts watching the section. On later renders where an
 * item disappeared, it asks the module to restore focus using FocusFallback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace BriroTor.Ui.Components.Feedback;

public sealed class NotificationStack : ComponentBase, IAsyncDisposable
{
    const string TheScript = "./_content/BriroTor.Ui/Components/Feedback/NotificationStack.razor.js";
    /// <summary>
    /// Holds the Ids from the previous render and is replaced after each render, so removals are
    /// detected only against the last render.
    /// </summary>
    HashSet<Guid> _drawn = new();
    ElementReference _stack;
    IJSObjectReference? _focus;

    [Parameter, EditorRequired] public required IReadOnlyList<NotificationItem> Items { get; set; }
    [Parameter] public EventCallback<Guid> OnDismiss { get; set; }
    [Parameter] public EventCallback<Guid> OnExpand { get; set; }
    [Parameter] public EventCallback<Guid> OnCollapse { get; set; }
    [Parameter] public bool AboveStatusBar { get; set; }
    [Parameter] public string? FocusFallback { get; set; }
    [Inject] IJSRuntime Script { get; set; } = null!;
    [Inject] IStringLocalizer<NotificationStack> Localized { get; set; } = null!;

    public async ValueTask DisposeAsync()
    {
        if (_focus is null) return;
        // A disconnected circuit throws here; the exception is swallowed so that disposal still
        // completes.
        try { await _focus.DisposeAsync(); } catch (JSDisconnectedException) { }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        var current = Items.Select(item => item.Id).ToHashSet();
        // Example: the previous set is {A,B} and the current set is {B}, so A remains and this is
        // true. Added items alone never make it true.
        var anyRemoved = _drawn.Except(current).Any();
        _drawn = current;

        if (firstRender)
        {
            // This runs after the first render because _stack holds a valid element reference only
            // once the section exists.
            _focus = await Script.InvokeAsync<IJSObjectReference>("import", TheScript);
            await _focus.InvokeVoidAsync("watch", _stack);
        }
        else if (anyRemoved && _focus is not null)
        {
            await _focus.InvokeVoidAsync("restore", _stack, FocusFallback);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        // When AboveStatusBar is false, adding null leaves "notification-stack " with a trailing
        // space.
        builder.AddAttribute(1, "class", "notification-stack " + (AboveStatusBar ? "notification-stack-above-status-bar" : null));
        builder.AddAttribute(2, "aria-label", Localized["NotificationStack_Label"].Value);
        builder.AddAttribute(3, "b-r078refns5");
        builder.AddElementReferenceCapture(4, reference => _stack = reference);

        foreach (var item in Items)
        {
            builder.OpenComponent<Notification>(5);
            builder.AddComponentParameter(6, "Kind", item.Kind);
            builder.AddComponentParameter(7, "Title", item.Title);
            builder.AddComponentParameter(8, "Text", item.Text);
            builder.AddComponentParameter(9, "Error", item.Error);
            builder.AddComponentParameter(10, "Action", item.Action);
            builder.AddComponentParameter(11, "Links", item.Links);
            builder.AddComponentParameter(12, "Expanded", item.Expanded);
            builder.AddComponentParameter(13, "ExpandedChanged",
                EventCallback.Factory.Create<bool>(this, expanded => (expanded ? OnExpand : OnCollapse).InvokeAsync(item.Id)));
            builder.AddComponentParameter(14, "OnClose",
                EventCallback.Factory.Create(this, () => OnDismiss.InvokeAsync(item.Id)));
            // Keying by Id keeps each child component paired with its item when items are removed
            // or reordered.
            builder.SetKey(item.Id);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }
}
