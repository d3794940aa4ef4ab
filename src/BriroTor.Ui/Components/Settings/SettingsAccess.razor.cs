using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using BriroTor.Ui.Components.Overlays;

namespace BriroTor.Ui.Components.Settings;

/// <summary>
/// The settings menu and every dialog it opens — the one thing neither lives in is
/// <see cref="Shell.Window"/>, which is the drag region and has no business holding a
/// modal.
///
/// <para>
/// Supplied wherever the shell settings button is used rather than once for the whole
/// window: the handler has to know which button owns the menu being asked for, and a
/// footer has no window-level gear to own it.</para>
/// </summary>
public sealed class SettingsAccess : ComponentBase, IAsyncDisposable
{
    private const string TheScript = "./_content/BriroTor.Ui/Components/Settings/SettingsAccess.razor.js";

    private const string SettingsKey = "settings";
    private const string AboutKey = "about";

    /// <summary>
    /// A per-instance id lets several copies of this component, one for each settings button,
    /// register and release with the script without treading on each other.
    /// </summary>
    private readonly string _id = $"settings-access-{Guid.NewGuid():N}";

    private IJSObjectReference? _script;
    private DotNetObjectReference<SettingsAccess>? _self;
    private bool _open;
    private bool _about;

    /// <summary>
    /// Where the menu appears, as an element to sit beside rather than a point to sit at.
    ///
    /// <para>
    /// A trigger has to be measurable, not merely shaped like one: an icon with the right
    /// aria-label has no box, and <see cref="Overlays.PopupOrigin.Beside"/> has to be true
    /// for any trigger anyone writes.</para>
    /// </summary>
    [Parameter, EditorRequired]
    public required string Anchor { get; set; }

    [Parameter]
    public bool MenuOpen { get; set; }

    [Parameter]
    public EventCallback<bool> MenuOpenChanged { get; set; }

    [Inject]
    private IJSRuntime Script { get; set; } = null!;

    [Inject]
    private IStringLocalizer<SettingsAccess> Text { get; set; } = null!;

    private IReadOnlyList<PopupCell> TheMenu =>
        [
            new PopupLine { Key = SettingsKey, Label = Text["SettingsAccess_Settings"], Shortcut = Shortcut },
            new PopupLine { Key = AboutKey, Label = Text["SettingsAccess_About"] },
        ];

    /// <summary>
    /// The menu's hint, for this platform.
    /// </summary>
    private string Shortcut =>
        OperatingSystem.IsMacOS() || OperatingSystem.IsMacCatalyst()
            ? Text["SettingsAccess_ShortcutMac"]
            : Text["SettingsAccess_ShortcutOther"];

    /// <summary>
    /// Opens the dialog. Public at all only so the script can call it.
    /// </summary>
    [JSInvokable]
    public async Task OpenSettingsAsync()
    {
        // The script may ask for settings while the menu is showing; closing it first keeps the
        // menu from staying up over the dialog.
        if (MenuOpen)
        {
            await MenuOpenChanged.InvokeAsync(false);
        }
        _open = true;
        // Needed because the call arrives from script rather than from a Blazor event, which would
        // have triggered a render by itself.
        StateHasChanged();
    }

    public async ValueTask DisposeAsync()
    {
        if (_script is not null)
        {
            // Release comes before disposing the module so the script drops its listener while it
            // can still be reached; once the circuit or page is gone, both calls throw, and there
            // is nothing left to clean up.
            try { await _script.InvokeVoidAsync("release", _id); await _script.DisposeAsync(); }
            catch (JSDisconnectedException) { }
        }
        // Disposed last, after the script has been told to let go of it.
        _self?.Dispose();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The import and listen happen only after the first render, when script interop is
        // available, and only once per instance.
        if (!firstRender) { return; }

        _self = DotNetObjectReference.Create(this);
        _script = await Script.InvokeAsync<IJSObjectReference>("import", TheScript);
        await _script.InvokeVoidAsync("listen", _id, _self);
    }

    /// <summary>
    /// Only the two lines this menu put there are ours to act on.
    /// </summary>
    private async Task ChooseAsync(PopupLine chosen)
    {
        // The menu is closed before either dialog opens so the two never show together; a key
        // other than these two only closes the menu.
        await CloseMenuAsync();

        if (chosen.Key == SettingsKey) { _open = true; }
        else if (chosen.Key == AboutKey) { _about = true; }
    }

    private Task CloseMenuAsync() => MenuOpenChanged.InvokeAsync(false);

    private void Close() => _open = false;

    private void CloseAbout() => _about = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The menu's visibility belongs to the parent through MenuOpen and MenuOpenChanged; this
        // component only asks for it to change.
        if (MenuOpen)
        {
            builder.OpenComponent<ContextMenu>(0);
            builder.AddComponentParameter(1, "Items", TheMenu);
            builder.AddComponentParameter(2, "Label", Text["SettingsAccess_Menu"].Value);
            builder.AddComponentParameter(3, "Origin", PopupOrigin.Beside(Anchor));
            builder.AddComponentParameter(4, "OnChoose", EventCallback.Factory.Create<PopupLine>(this, ChooseAsync));
            builder.AddComponentParameter(5, "OnClose", EventCallback.Factory.Create(this, CloseMenuAsync));
            builder.CloseComponent();
        }

        if (_open)
        {
            // Each dialog keeps a sequence number of its own, so the settings and About dialogs
            // may both be present without being confused for each other.
            builder.OpenComponent<SettingsDialog>(6);
            builder.AddComponentParameter(7, "OnClose", EventCallback.Factory.Create(this, Close));
            builder.CloseComponent();
        }

        if (_about)
        {
            builder.OpenComponent<AboutDialog>(8);
            builder.AddComponentParameter(9, "OnClose", EventCallback.Factory.Create(this, CloseAbout));
            builder.CloseComponent();
        }
    }
}
