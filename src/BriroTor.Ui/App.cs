using BriroTor.Application.Settings;
using BriroTor.Ui.Components.Settings;
using BriroTor.Ui.Screens.Account;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui;

/// <summary>
/// The root component the host mounts: the account gate around the routes and the offered update
/// (<see cref="UpdateNotice"/>), in a root that wears the saved theme and density (<see cref="PageTheme"/>).
/// </summary>
public sealed class App : ComponentBase, IDisposable
{
    private bool _read;

    [Inject] private IDispatcher Dispatcher { get; set; } = null!;
    [Inject] private AppSettingsState Settings { get; set; } = null!;

    /// <summary>
    /// Pending until the stored preference is read, so the stylesheet can hold back a theme that
    /// would flash before the saved one.
    /// </summary>
    private string? Themed => _read ? PageTheme.ClassOf(Settings.Current) : PageTheme.Pending;

    public void Dispose() => Settings.Changed -= Repaint;

    protected override async Task OnInitializedAsync()
    {
        // Saving the settings raises Changed, so a theme chosen in the settings dialog shows at once.
        Settings.Changed += Repaint;
        await Dispatcher.QueryAsync(new GetAppSettings());
        _read = true;
    }

    // Changed may be raised off the renderer's context, hence InvokeAsync.
    private void Repaint() => _ = InvokeAsync(StateHasChanged);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "app " + Themed);
        builder.OpenComponent<AccountGate>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(gate =>
        {
            gate.OpenComponent<Routes>(4);
            gate.CloseComponent();
            // Behind the gate, so the releases are asked only once the account lets the content through.
            gate.OpenComponent<UpdateNotice>(5);
            gate.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
