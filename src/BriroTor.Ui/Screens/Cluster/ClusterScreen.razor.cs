using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.ApiClient.ProductAccess;
using BriroTor.Application.Connections;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Connections;
using BriroTor.Ui.Components.Account;
using BriroTor.Ui.Components.Connections;
using BriroTor.Ui.Components.Feedback;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Components.Settings;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Primitives.Feedback;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Cluster;

/// <summary>
/// The window of the open cluster connections: the toolbar with the connection dropdown, the
/// tabs when more than one is open, and a window for each open connection.
/// </summary>
[Route("/connections/{Id:guid}")]
public sealed partial class ClusterScreen : ComponentBase, IDisposable
{
    private const string TheDropdown = "connection-dropdown";
    private const string TheGear = "cluster-settings";

    /// <summary>The clusters that are open — the tabs and how each one is shown.</summary>
    [Inject] private OpenConnections Open { get; set; } = null!;

    /// <summary>How the connections are read and opened.</summary>
    [Inject] private IDispatcher Dispatcher { get; set; } = null!;

    /// <summary>Who has signed in.</summary>
    [Inject] private ProductAccess Account { get; set; } = null!;

    /// <summary>The notifications shown above the status bar.</summary>
    [Inject] private Notifications Notifications { get; set; } = null!;

    /// <summary>Reaching another connection replaces this address.</summary>
    [Inject] private NavigationManager Navigation { get; set; } = null!;

    /// <summary>The wording the screen reads.</summary>
    [Inject] private IStringLocalizer<ClusterScreen> Text { get; set; } = null!;

    /// <summary>
    /// Cancelled when the screen is disposed; reaching and opening swallow cancellation only when
    /// it comes from this source.
    /// </summary>
    private readonly CancellationTokenSource _leaving = new();
    private readonly Dictionary<ConnectionSession, ConnectionWindow> _windows = new();
    private bool _interactive;
    /// <summary>
    /// Marks the id being reached so the parameter and first-render paths cannot start a second
    /// open for the same connection while one awaits.
    /// </summary>
    private Guid? _reachingFor;
    private PopupOrigin? _popupAt;
    private IReadOnlyList<ConnectionEntry>? _saved;
    private OpenConnectionAnswer? _refused;
    private ConnectionDropdown? _dropdown;
    private bool _focusDropdown;
    private bool _busy;
    private bool _settingsMenu;
    /// <summary>
    /// The last open session, kept rendered while it closes; while set, Busy blocks reaching,
    /// opening and the popup.
    /// </summary>
    private ConnectionSession? _closing;

    /// <summary>The connection to show.</summary>
    [Parameter] public Guid Id { get; set; }

    /// <summary>The selected connection, or the last one while it is closing.</summary>
    private ConnectionSession? Shown => Open.Selected ?? _closing;

    /// <summary>The connection windows to render.</summary>
    private IReadOnlyList<ConnectionSession> Windows
    {
        get
        {
            // Nothing is open any more, so the closing session is rendered alone until the address
            // moves home.
            if (Open.All.Count == 0 && _closing is { } closing)
            {
                return new List<ConnectionSession> { closing };
            }

            return Open.All;
        }
    }

    /// <summary>The ids of the open connections, as the popup marks them.</summary>
    private IReadOnlyCollection<Guid> OpenIds
    {
        get
        {
            var ids = new List<Guid>();
            ids.AddRange(Open.All.Select(open => open.Connection.Id));
            return ids;
        }
    }

    private bool Busy => _busy || _closing is not null;

    private string? FocusFallback =>
        Shown is { } session && _windows.TryGetValue(session, out var window) ? window.FocusFallback : null;

    /// <inheritdoc />
    public void Dispose()
    {
        Open.Changed -= Redraw;
        Notifications.Changed -= Redraw;
        _leaving.Cancel();
        _leaving.Dispose();
    }

    /// <inheritdoc />
    protected override void OnInitialized()
    {
        Open.Changed += Redraw;
        Notifications.Changed += Redraw;
    }

    /// <inheritdoc />
    // The address can change to another connection after the first render, so reaching
    // follows the parameter too.
    protected override async Task OnParametersSetAsync()
    {
        if (Open.Select(Id))
        {
            return;
        }

        // Before the first render the reach is left to OnAfterRenderAsync.
        if (_interactive)
        {
            await ReachAsync();
        }
    }

    /// <inheritdoc />
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Connecting waits until the screen is interactive.
        if (firstRender)
        {
            // Set before reaching so later address changes reach straight from
            // OnParametersSetAsync.
            _interactive = true;
            await ReachAsync();
        }

        // Closing the popup returns focus to the dropdown once it has rendered.
        if (_focusDropdown && _dropdown is not null)
        {
            _focusDropdown = false;
            await _dropdown.FocusAsync();
        }

        // Windows that are no longer shown are forgotten.
        foreach (var session in _windows.Keys.Where(session => !Windows.Contains(session)).ToList())
        {
            _windows.Remove(session);
        }
    }

    // Opens the connection named by the address unless it is already shown or being reached.
    private async Task ReachAsync()
    {
        // The id is captured so the guard, the marker and the open all use the same value even if
        // the parameter changes during the await.
        var id = Id;
        if (Open.Select(id) || _reachingFor == id || Busy)
        {
            return;
        }

        _reachingFor = id;
        try
        {
            var answer = await Open.OpenAsync(Dispatcher, id, _leaving.Token);
            if (!answer.IsOpen)
            {
                Refused(answer);
            }
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            // Leaving the screen stops the reach.
        }
        finally
        {
            _reachingFor = null;
            // Redraws whether the open succeeded, was refused or was cancelled.
            StateHasChanged();
        }
    }

    // What is already open keeps showing; only the new one is declined.
    private void Refused(OpenConnectionAnswer answer)
    {
        // With nothing else to show, the refusal is handed to Open and the address goes home.
        if (Open.Selected is null)
        {
            Open.Leave(answer);
            Navigation.NavigateTo("/");
            return;
        }

        _refused = answer;
        GoToSelected();
    }

    // The address follows whichever connection ends up selected, so reload and share agree with
    // what is on screen. The home screen is the window with no connection.
    private void GoToSelected()
    {
        var selected = Open.Selected;
        if (selected is null)
        {
            Navigation.NavigateTo("/");
        }
        else if (selected.Connection.Id != Id)
        {
            // The "D" format gives the hyphenated form the route's guid constraint accepts.
            Navigation.NavigateTo($"/connections/{selected.Connection.Id:D}");
        }
    }

    /// <summary>
    /// InvokeAsync routes the redraw through the renderer's dispatcher, since the events need not
    /// be raised on it.
    /// </summary>
    private void Redraw() => InvokeAsync(StateHasChanged);

    /// <summary>The connections that are open, as the stage gives the tabs.</summary>
    private IReadOnlyList<ConnectionTabItem> TabsOf()
    {
        var tabs = new List<ConnectionTabItem>();
        tabs.AddRange(Open.All.Select(open => new ConnectionTabItem
        {
            Id = open.Connection.Id,
            Name = open.Connection.Name,
            Initials = open.Connection.Initials,
            Color = ConnectionColors.Of(open.Connection.Color),
            Controls = "connection-window-" + open.Connection.Id.ToString("N")
        }));

        return tabs;
    }

    private void SelectTab(Guid id)
    {
        // A tab that is already selected still fixes the address; an unknown id does nothing.
        if (!Open.Select(id) && Open.Selected?.Connection.Id != id)
        {
            return;
        }

        GoToSelected();
    }

    private Task CloseTabAsync(Guid id) =>
        CloseAsync(id, open => open.CloseAsync(Dispatcher, id, CancellationToken.None));

    private Task CloseOthersAsync(Guid id) =>
        CloseAsync(null, open => open.CloseOthersAsync(Dispatcher, id, CancellationToken.None));

    private Task CloseToTheRightAsync(Guid id) =>
        CloseAsync(null, open => open.CloseToTheRightAsync(Dispatcher, id, CancellationToken.None));

    // Closing the last one keeps it on the screen while it closes, until the address moves home.
    private async Task CloseAsync(Guid? last, Func<OpenConnections, Task> close)
    {
        if (Busy)
        {
            return;
        }

        // Only closing the single open connection by id keeps it shown; closing others or to the
        // right passes no id because the given one stays open.
        if (last is { } id && Open.All.Count == 1 && Open.Of(id) is { } session)
        {
            _closing = session;
        }

        await close(Open);
        GoToSelected();
    }

    // The dropdown opens the connections popup beside itself.
    private Task TogglePopupAsync() => ToggleConnectionsAsync(TheDropdown);

    private async Task ToggleConnectionsAsync(string from)
    {
        // A second toggle closes the popup instead of reading again.
        if (_popupAt is not null)
        {
            ClosePopup();
            return;
        }

        if (Busy)
        {
            return;
        }

        // Read fresh on every opening.
        var saved = await Dispatcher.QueryAsync(new ListSavedConnections(), _leaving.Token);
        _saved = saved.Connections.Select(connection => new ConnectionEntry
        {
            Id = connection.Id,
            Name = connection.Name,
            Servers = connection.Servers,
            Initials = connection.Initials,
            Color = ConnectionColors.Of(connection.Color),
            Folder = connection.Folder,
            Favorite = connection.Favorite
        }).ToList();

        _popupAt = PopupOrigin.Beside(from);
    }

    private void ClosePopup()
    {
        // Focus returns to where the popup was opened: the dropdown, or the connections level
        // of the window that is shown.
        var from = _popupAt?.ElementId;
        _popupAt = null;
        // A null origin is treated as the dropdown, so focus goes back to it.
        if (from is TheDropdown or null)
        {
            // Focus waits for OnAfterRenderAsync, once the dropdown has rendered.
            _focusDropdown = true;
            return;
        }

        if (Shown is { } session && _windows.TryGetValue(session, out var window))
        {
            window.FocusConnectionsLevel();
        }
    }

    // Choosing replaces the shown connection; its window is flushed first unless the chosen
    // one is already open.
    private Task ChooseAsync(Guid id)
    {
        ClosePopup();
        return OpenByAsync(id, opening =>
        {
            // The shown window is flushed only when the chosen connection is not open yet and will
            // replace it.
            if (opening.Selected is { } showing && opening.Of(id) is null &&
                _windows.TryGetValue(showing, out var window))
            {
                window.Flush();
            }

            return opening.ReplaceAsync(Dispatcher, id, _leaving.Token);
        });
    }

    // Opening in a new tab keeps the shown connection open beside it.
    private Task OpenInNewTabAsync(Guid id)
    {
        ClosePopup();
        return OpenByAsync(id, opening => opening.OpenAsync(Dispatcher, id, _leaving.Token));
    }

    // The connection already shown is not opened again.
    private async Task OpenByAsync(Guid id, Func<OpenConnections, Task<OpenConnectionAnswer>> opening)
    {
        if (id == Open.Selected?.Connection.Id || Busy)
        {
            return;
        }

        _busy = true;
        // A previous refusal is cleared before each new attempt.
        _refused = null;
        try
        {
            var answer = await opening(Open);
            if (answer.IsOpen)
            {
                GoToSelected();
                return;
            }

            _refused = answer;
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            // Leaving the screen stops the opening.
        }
        finally
        {
            _busy = false;
        }
    }

    // Closes the selected connection from the popup.
    private Task CloseConnectionAsync()
    {
        // The popup is dropped without ClosePopup, so focus is not sent back to the dropdown.
        _popupAt = null;
        var selected = Open.Selected;
        return selected is null ? Task.CompletedTask : CloseTabAsync(selected.Connection.Id);
    }

    // The menu stays open until the settings report it closed.
    private void OpenSettingsMenu() => _settingsMenu = true;

    private async Task SignOutAsync()
    {
        _popupAt = null;
        // The ids are copied first because each close changes Open.All.
        foreach (var id in Open.All.Select(open => open.Connection.Id).ToList())
        {
            await Open.CloseAsync(Dispatcher, id, CancellationToken.None);
        }

        // Signing out comes only after every connection has been closed.
        await Account.SignOutAsync(CancellationToken.None);
    }

    private void Dismiss() => _refused = null;
}
