/*
 * Runs the start screen that lists saved connections. It loads the list through the dispatcher,
 * filters it by the search text and groups it into favorites, loose rows and folders. From there
 * the user can open, edit, duplicate, remove, favorite, move, copy, export and import connections.
 * Most actions send a command through IDispatcher and then read ListSavedConnections again into
 * _listed. Lines is rebuilt from _listed, _search, _collapsed and _selected each time it is read,
 * so the selection is kept as an option id string that survives reloads. Handlers set flags such
 * as _focusList and _reveal, and OnAfterRenderAsync acts on them once the rendered list exists.
 */
namespace BriroTor.Ui.Screens.Welcome;

using System.Globalization;
using System.Linq;
using Jalronor.Sdk.ApiClient.ProductAccess;
using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Desktop;
using Jalronor.Sdk.Desktop.Files;
using BriroTor.Application.Connections;
using BriroTor.Application.Updates;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Connections;
using BriroTor.Ui.Components.Connections;
using BriroTor.Ui.Components.Feedback;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Actions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

/// <summary>The screen before a connection exists.</summary>
[Route("/")]
public sealed partial class WelcomeScreen : ComponentBase, IAsyncDisposable
{
    /// <summary>How long the list may take before the loader shows.</summary>
    public static readonly TimeSpan LoaderDelay = TimeSpan.FromMilliseconds(200);

    /// <summary>The shortest the loader stays once it appears, so it never flashes.</summary>
    public static readonly TimeSpan LoaderMinimum = TimeSpan.FromMilliseconds(400);

    /// <summary>Folders in A-Z order, letter case ignored.</summary>
    private static readonly StringComparer Alphabetical = StringComparer.Create(CultureInfo.InvariantCulture, ignoreCase: true);

    /// <summary>The script that keeps the page size and holds the scrolled frame.</summary>
    private const string TheScript = "./_content/BriroTor.Ui/Screens/Welcome/WelcomeScreen.razor.js";

    /// <summary>The Settings gear, as a menu's trigger.</summary>
    private const string TheGear = "welcome-settings";

    /// <summary>The overflow button, as a menu's trigger.</summary>
    private const string TheMore = "welcome-more";

    /// <summary>
    /// Each key below is matched by a case in ChooseAsync, ChooseOnFolderAsync or ChooseMoreAsync;
    /// renaming one here without its case makes that menu entry do nothing.
    /// </summary>
    private const string ExportKey = "export";

    private const string ExportFolderKey = "export-folder";

    private const string ExportAllKey = "export-all";

    private const string ImportKey = "import";

    private const string ImportGarvotecKey = "import-garvotec";

    private const string ImportClientPropertiesKey = "import-client-properties";

    private const string ImportKafKey = "import-kaf";

    private const string OpenKey = "open";

    private const string EditKey = "edit";

    private const string DuplicateKey = "duplicate";

    private const string RemoveKey = "remove";

    private const string CopyKey = "copy";

    private const string CopyNameKey = "copy-name";

    private const string CopyServersKey = "copy-servers";

    private const string FavoriteKey = "favorite";

    private const string MoveToKey = "move-to";

    private const string NoFolderKey = "no-folder";

    private const string NewFolderKey = "new-folder";

    /// <summary>
    /// A folder entry's key is this prefix plus the folder name, and ChooseAsync strips the prefix
    /// to get the name back, so a folder named "export" or one containing a colon still routes to
    /// the move case.
    /// </summary>
    private const string FolderKeyPrefix = "folder:";

    private const string RenameFolderKey = "rename-folder";

    private const string DissolveFolderKey = "dissolve-folder";

    /// <summary>
    /// Every dispatcher call, delay and clipboard write takes this token, so disposing the screen
    /// cancels whatever is still in flight.
    /// </summary>
    private readonly CancellationTokenSource _leaving = new();

    /// <summary>
    /// An empty string means no filter: Shown then returns the whole list unchanged.
    /// </summary>
    private string _search = string.Empty;

    /// <summary>
    /// Null until the first load completes; every property that reads it treats null as an empty
    /// list.
    /// </summary>
    private SavedConnections? _listed;

    private bool _loading;

    /// <summary>
    /// Holds the option id of the chosen line, not an index, so it stays on the same connection or
    /// folder after the list is read again.
    /// </summary>
    private string _selected;

    /// <summary>
    /// Names of folders shown closed; it compares without letter case to match how Folders merges
    /// names, so "Prod" and "prod" share one state.
    /// </summary>
    private readonly HashSet<string> _collapsed = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Only one of _folderMenuFor and _menuFor is set at a time; OpenMenu and OpenFolderMenu each
    /// clear the other.
    /// </summary>
    private string? _folderMenuFor;

    /// <summary>
    /// When set, the folder-name dialog creates a folder by moving this connection into it; when
    /// null and _renaming is set, the dialog renames instead.
    /// </summary>
    private Guid? _newFolderFor;

    private string? _renaming;

    private bool _creating;

    /// <summary>
    /// Holds the edit form's data while the form is open; Cancel and SavedAsync clear it.
    /// </summary>
    private ConnectionForEdit? _editing;

    /// <summary>
    /// Holds the connection awaiting removal confirmation; RemoveAsync and KeepConnection clear it.
    /// </summary>
    private SavedConnectionSummary? _removing;

    private Guid? _menuFor;

    /// <summary>
    /// Where the row or folder menu opens; CloseMenu resets it together with both targets.
    /// </summary>
    private PopupOrigin? _menuAt;

    /// <summary>
    /// Set by a handler and cleared in OnAfterRenderAsync only once the list has rows to focus, so
    /// it can wait across several renders.
    /// </summary>
    private bool _focusList;

    /// <summary>Whether to put the focused line back inside the viewport after the next render.</summary>
    private bool _reveal;

    /// <summary>The connection whose first read is in flight, so a second press doesn't go out behind it.</summary>
    private Guid? _opening;

    /// <summary>
    /// Set from a failed open or from a refusal handed over at start-up; it feeds the third banner
    /// choice in OpenFailed.
    /// </summary>
    private OpenConnectionAnswer? _refused;

    /// <summary>
    /// The connection and unknown SSH host key waiting on the user's trust decision; TrustAsync and
    /// KeepUntrusted clear it.
    /// </summary>
    private (Guid Connection, HostKeyView Key)? _asked;

    /// <summary>
    /// Shows the "connection gone" banner; each new action resets it to false before running.
    /// </summary>
    private bool _gone;

    private bool _settingsMenu;

    private bool _moreMenu;

    /// <summary>
    /// A readable file waiting for the user to choose what to bring in; ImportAsync uses the path
    /// and kind stored here.
    /// </summary>
    private (string Path, ConnectionsFileKind Kind, ConnectionsFileReading Reading)? _import;

    /// <summary>
    /// Guards ImportAsync so a second submit while one is running returns at once.
    /// </summary>
    private bool _importing;

    private bool _importUnreadable;

    /// <summary>
    /// Only meaningful while _importUnreadable is true; it picks the banner wording in
    /// UnreadableImport.
    /// </summary>
    private ConnectionsFileKind _importUnreadableKind;

    [Inject] private IDispatcher Dispatcher { get; set; } = null!;

    [Inject] private OpenConnections Open { get; set; } = null!;

    [Inject] private Notifications Notifications { get; set; } = null!;

    [Inject] private Clipboard Clipboard { get; set; } = null!;

    [Inject] private UpdateOffer Offer { get; set; } = null!;

    [Inject] private global::Jalronor.Sdk.ApiClient.ProductAccess.ProductAccess Account { get; set; } = null!;

    [Inject] private NavigationManager Navigation { get; set; } = null!;

    [Inject] private TimeProvider Clock { get; set; } = null!;

    [Inject] private IJSRuntime Scripts { get; set; } = null!;

    [Inject] private IFileDialogs Files { get; set; } = null!;

    [Inject] private IStringLocalizer<WelcomeScreen> Text { get; set; } = null!;

    /// <summary>
    /// On the Preview host, UnavailableInTheDemo is non-null, which disables export and import
    /// entries and gives them a hint.
    /// </summary>
    [Inject] private DesktopHostKind Host { get; set; }

    /// <summary>Why the demo cannot do this, when it can't.</summary>
    private string? UnavailableInTheDemo =>
        Host == DesktopHostKind.Preview ? Text["Welcome_UnavailableInTheDemo"].Value : null;

    private ElementReference _screen;

    private ElementReference _list;

    /// <summary>
    /// Null until the first render has imported the script, so the code checks it before each use.
    /// </summary>
    private IJSObjectReference? _module;

    /// <summary>What the row's menu offers, kept here so the Move to folders are known when it opens.</summary>
    private IReadOnlyList<PopupCell> TheMenu
    {
        get
        {
            // Null when no row menu is open or the row is no longer in the list; the favorite
            // label then reads "Add" and MoveToOf marks no folder as checked.
            var saved = _listed?.Connections.SingleOrDefault(connection => connection.Id == _menuFor);
            return
            [
                new PopupLine { Key = OpenKey, Label = Text["Welcome_Open"] },
                new PopupLine { Key = EditKey, Label = Text["Welcome_Edit"] },
                new PopupLine { Key = DuplicateKey, Label = Text["Welcome_Duplicate"] },
                new PopupLine { Key = ExportKey, Label = Text["Welcome_Export"], Disabled = UnavailableInTheDemo is not null, Hint = UnavailableInTheDemo },
                new PopupLine
                {
                    Key = CopyKey,
                    Label = Text["Welcome_Copy"],
                    Icon = "general/copy",
                    Children =
                    [
                        new PopupLine { Key = CopyNameKey, Label = Text["Welcome_CopyName"] },
                        new PopupLine { Key = CopyServersKey, Label = Text["Welcome_CopyServers"] },
                    ],
                },
                new PopupSeparator(),
                new PopupLine
                {
                    Key = FavoriteKey,
                    Label = saved is { Favorite: true } ? Text["Welcome_RemoveFavorite"] : Text["Welcome_AddFavorite"],
                },
                new PopupLine { Key = MoveToKey, Label = Text["Welcome_MoveTo"], Children = MoveToOf(saved) },
                new PopupSeparator(),
                new PopupLine { Key = RemoveKey, Label = Text["Welcome_Remove"] },
            ];
        }
    }

    /// <summary>What a folder's context menu offers.</summary>
    private IReadOnlyList<PopupCell> TheFolderMenu =>
    [
        new PopupLine { Key = RenameFolderKey, Label = Text["Welcome_RenameFolder"] },
        new PopupLine { Key = DissolveFolderKey, Label = Text["Welcome_DissolveFolder"] },
        new PopupSeparator(),
        new PopupLine { Key = ExportFolderKey, Label = Text["Welcome_ExportFolder"], Disabled = UnavailableInTheDemo is not null, Hint = UnavailableInTheDemo },
    ];

    /// <summary>What the overflow menu offers, hidden outright while nothing is saved.</summary>
    private IReadOnlyList<PopupCell> TheMoreMenu =>
    [
        .. _listed is { Connections.Count: > 0 }
            ? new PopupCell[] { new PopupLine { Key = ExportAllKey, Label = Text["Welcome_ExportAll"], Icon = "general/download", Disabled = UnavailableInTheDemo is not null, Hint = UnavailableInTheDemo } }
            : [],
        new PopupLine { Key = ImportKey, Label = Text["Welcome_Import"], Disabled = UnavailableInTheDemo is not null, Hint = UnavailableInTheDemo, Children =
        [
            new PopupLine { Key = ImportGarvotecKey, Label = Text["Welcome_ImportGarvotec"] },
            new PopupLine { Key = ImportClientPropertiesKey, Label = Text["Welcome_ImportClientProperties"] },
            new PopupLine { Key = ImportKafKey, Label = Text["Welcome_ImportKaf"] },
        ] },
    ];

    /// <summary>How a file turned down names itself, by what it was.</summary>
    private string UnreadableImport => _importUnreadableKind == ConnectionsFileKind.Garvotec
        ? Text["Welcome_ImportUnreadable"]
        : Text["Welcome_ImportUnreadableFile"];

    /// <summary>Every folder named so far, A-Z.</summary>
    private IReadOnlyList<string> Folders => _listed is null
        ? []
        : [.. _listed.Connections.Select(connection => connection.Folder).OfType<string>().Distinct(StringComparer.OrdinalIgnoreCase).Order(Alphabetical)];

    /// <summary>What the list shows, settled as the loading loader or as every line in its place.</summary>
    private IReadOnlyList<ListLine> Lines
    {
        // Order is favorites under their header, then connections without a folder, then each
        // folder header followed by its rows when the folder is not in _collapsed.
        get
        {
            // The grouping works on Shown, so a search narrows every group and a folder with no
            // matches gets no header line, assuming Of builds shelves only from the connections it
            // is given.
            var shelves = ConnectionShelves<SavedConnectionSummary>.Of(Shown, connection => connection.Folder, connection => connection.Favorite);
            var lines = new List<ListLine>();
            if (shelves.Favorites.Count > 0)
            {
                lines.Add(new FavoritesLine());
                lines.AddRange(shelves.Favorites.Select(connection => new ConnectionLine { Connection = connection }));
            }

            lines.AddRange(shelves.Loose.Select(connection => new ConnectionLine { Connection = connection }));
            foreach (var folder in shelves.Folders)
            {
                // A folder is expanded unless its name is in _collapsed, so a new folder starts
                // open.
                var expanded = !_collapsed.Contains(folder.Name);
                // Count is the number of rows the folder holds after filtering, and it is still
                // set when the folder is collapsed.
                lines.Add(new FolderLine { Name = folder.Name, Count = folder.Connections.Count, Expanded = expanded });
                if (expanded)
                {
                    lines.AddRange(folder.Connections.Select(connection => new ConnectionLine { Connection = connection }));
                }
            }

            return lines;
        }
    }

    /// <summary>
    /// The search matches the name or the servers text as a substring, ignoring case; for example
    /// "kaf" matches a server list "KAF-1:9092".
    /// </summary>
    private IReadOnlyList<SavedConnectionSummary> Shown =>
        _listed is null ? [] : _search.Length == 0 ? _listed.Connections : [.. _listed.Connections.Where(connection => connection.Name.Contains(_search, StringComparison.OrdinalIgnoreCase) || connection.Servers.Contains(_search, StringComparison.OrdinalIgnoreCase))];

    /// <summary>The connection the selection is on, when it is one.</summary>
    private Guid? Selected => SelectedLineOf(Lines) is ConnectionLine { Connection: { } connection }
        ? connection.Id
        : null;

    /// <summary>
    /// Unsubscribes from the notifier first so no Redraw reaches a disposed component, then cancels
    /// pending work before disposing the token source.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        Notifications.Changed -= Redraw;
        _leaving.Cancel();
        _leaving.Dispose();
        if (_module is not null)
        {
            try
            {
                // Calls the script's "release" to undo the "keep" call from the first render
                // before the module reference is disposed.
                await _module.InvokeVoidAsync("release", _screen);
                await _module.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
                // The page went first; there is nothing left to free.
            }
        }
    }

    /// <summary>
    /// Subscribes before loading so notifications raised during the load still repaint the screen.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        Notifications.Changed += Redraw;
        // Picks up a refusal left by an earlier open, so the banner explains why the user landed
        // back here.
        _refused = Open.TakeRefusal();
        try
        {
            // Show the loader only if the load misses the delay, and hold it to the floor.
            var listing = Dispatcher.QueryAsync(new ListSavedConnections(), _leaving.Token);
            // Waits for whichever comes first, the list or the 200 ms delay; if the list is first,
            // the loader never appears.
            await Task.WhenAny(listing, Task.Delay(LoaderDelay, Clock, _leaving.Token));
            if (!listing.IsCompleted)
            {
                _loading = true;
                StateHasChanged();
                // Once shown, the loader stays for at least 400 ms even if the list arrives a
                // moment later; with a 250 ms load, the loader appears at 200 ms and the list
                // shows at 600 ms.
                await Task.WhenAll(listing, Task.Delay(LoaderMinimum, Clock, _leaving.Token));
            }

            // The task has already completed, so this await only unwraps the result or rethrows
            // its exception.
            _listed = await listing;
            _loading = false;
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            // The window closed before the list arrived; there is nothing left to tell.
        }
    }

    /// <summary>
    /// Acts on the flags set by handlers, because focusing and scrolling need the rendered
    /// elements.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The module loads once, on the first render; later renders reuse it.
            _module = await Scripts.InvokeAsync<IJSObjectReference>("import", TheScript);
            await _module.InvokeVoidAsync("keep", _screen);
        }

        // With no rows yet, _focusList stays set so the next render with rows focuses the list.
        if (_focusList && Shown.Count > 0)
        {
            _focusList = false;
            await _list.FocusAsync();
        }

        // Scrolling needs both the module and rows; until both exist, the request carries over to
        // a later render.
        if (_reveal && _module is not null && Shown.Count > 0)
        {
            _reveal = false;
            await _module.InvokeVoidAsync("reveal", _list);
        }
    }

    // The notifier may signal from another thread; InvokeAsync hops onto the renderer's own.
    private void Redraw() => InvokeAsync(StateHasChanged);

    /// <summary>The line the selection is on, falling back to the first choosable one.</summary>
    private ListLine? SelectedLineOf(IReadOnlyList<ListLine> lines)
    {
        // Lines without an OptionId cannot hold the selection and are skipped.
        var choices = lines.Where(line => line.OptionId is not null).ToList();
        // If _selected names a line that is no longer shown, for example a filtered-out or removed
        // row, the first choosable line takes over; with no choices, this returns null.
        return choices.FirstOrDefault(line => line.OptionId == _selected) ?? choices.FirstOrDefault();
    }

    private void Search(string search)
    {
        _search = search;
        // Clearing the search leaves the folders opened during the search as they are.
        if (search.Length == 0)
        {
            return;
        }

        // A match behind a folder is the match being asked for, so its folder opens.
        foreach (var folder in Shown.Select(connection => connection.Folder).OfType<string>())
        {
            _collapsed.Remove(folder);
        }
    }

    /// <summary>
    /// Stores the connection's option id, the same form Lines produces, so SelectedLineOf can find
    /// it by equality.
    /// </summary>
    private void Select(Guid id) => _selected = ConnectionLine.OptionOf(id);

    /// <summary>Moves the selection onto a connection and opens the folder it sits in.</summary>
    private void Reveal(Guid id)
    {
        Select(id);
        // Looks the connection up in the current _listed, so callers must read the list first for
        // a just-created or moved connection to be found.
        var connection = _listed?.Connections.SingleOrDefault(connection => connection.Id == id);
        // Only a non-favorite in a folder opens that folder; a favorite, or a connection with no
        // folder, leaves _collapsed unchanged.
        if (connection is { Favorite: false, Folder: { } folder })
        {
            _collapsed.Remove(folder);
        }
    }

    /// <summary>
    /// A folder's option id comes from its name, so after a rename the caller must select the new
    /// name.
    /// </summary>
    private void SelectFolder(string name) => _selected = FolderLine.OptionOf(name);

    private void Toggle(string name)
    {
        // Remove returns false when the name was absent, so the folder was open and now closes;
        // otherwise the removal itself opens it.
        if (!_collapsed.Remove(name))
        {
            _collapsed.Add(name);
        }
    }

    /// <summary>ArrowUp and ArrowDown move the selection; shift+F10 and Enter act on it.</summary>
    private async Task PressAsync(KeyboardEventArgs pressed)
    {
        // Reads Lines once so SelectedLineOf and the step below work on the same line instances;
        // IndexOf relies on that.
        var lines = Lines;
        var selected = SelectedLineOf(lines);
        // Shift+F10 and the ContextMenu key open the menu beside the selected line, just as a
        // right-click would; any other selected line does nothing.
        if (pressed is { Key: "F10", ShiftKey: true } or { Key: "ContextMenu" })
        {
            switch (selected)
            {
                case ConnectionLine { Connection: { } connection }:
                    OpenMenu(connection.Id, PopupOrigin.Beside(ConnectionLine.OptionOf(connection.Id)));
                    return;

                case FolderLine folder:
                    OpenFolderMenu(folder.Name, PopupOrigin.Beside(folder.OptionId));
                    return;
            }

            return;
        }

        switch (pressed.Key)
        {
            // Enter on a folder opens or closes it; only a connection line goes on to open.
            case "Enter" when selected is FolderLine folderChoice:
                Toggle(folderChoice.Name);
                return;

            case "Enter":
                await OpenSelectedAsync();
                return;

            // ArrowRight and ArrowLeft only open or close a selected folder; on a connection they
            // fall through to the step below, where they count as 0 and do nothing.
            case "ArrowRight" when selected is FolderLine folder:
                _collapsed.Remove(folder.Name);
                return;

            case "ArrowLeft" when selected is FolderLine folder:
                _collapsed.Add(folder.Name);
                return;
        }

        var step = pressed.Key switch
        {
            "ArrowDown" => 1,
            "ArrowUp" => -1,
            _ => 0,
        };

        var choices = lines.Where(line => line.OptionId is not null).ToList();
        // Keys other than the arrows, or an empty list, change nothing.
        if (step == 0 || choices.Count == 0)
        {
            return;
        }

        // The selection always comes from choices here, so at is valid once choices is not empty.
        var at = choices.IndexOf(selected);
        // Clamping stops at the ends without wrapping: with 5 choices at index 4, ArrowDown gives
        // Clamp(5, 0, 4) = 4, and at index 0 ArrowUp stays at 0.
        _selected = choices[Math.Clamp(at + step, 0, choices.Count - 1)].OptionId;
        // Asks the next render to scroll the new line into view.
        _reveal = true;
    }

    private void OpenMenu(Guid id, PopupOrigin origin)
    {
        _menuFor = id;
        _folderMenuFor = null;
        _menuAt = origin;
    }

    private void OpenFolderMenu(string name, PopupOrigin origin)
    {
        _folderMenuFor = name;
        _menuFor = null;
        _menuAt = origin;
    }

    private void CloseMenu()
    {
        _menuFor = null;
        _folderMenuFor = null;
        _menuAt = null;
    }

    /// <summary>The sub-menu's entries: no folder, every named one, and the field doing the naming.</summary>
    private IReadOnlyList<PopupCell> MoveToOf(SavedConnectionSummary? connection)
    {
        // Folders is worked out from _listed, so the sub-menu lists the folders saved when the
        // menu opens.
        var folders = Folders;
        var names = new PopupCell[]
        {
            new PopupLine { Key = NoFolderKey, Label = Text["Welcome_NoFolder"], Checked = connection is { Folder: null } },
            new PopupLine { Key = NewFolderKey, Label = Text["Welcome_NewFolder"] },
        };

        // With no folders, the sub-menu holds only "No folder" and "New folder"; otherwise the
        // folders come first, each checked when it matches the connection's folder ignoring case,
        // then a separator, then those two entries.
        return folders.Count == 0
            ? names
            : [.. folders.Select(folder => (PopupCell)new PopupLine { Key = FolderKeyPrefix + folder, Label = folder, Checked = string.Equals(connection?.Folder, folder, StringComparison.OrdinalIgnoreCase) }), new PopupSeparator(), .. names];
    }

    private async Task ChooseAsync(PopupLine chosen)
    {
        // Reads the target before CloseMenu clears it.
        var menu = _menuFor;
        CloseMenu();
        // Does nothing if no row menu was open or the list has not loaded.
        if (menu is not { } connection || _listed is null)
        {
            return;
        }

        // Clears the earlier banners so only this action's outcome shows.
        _gone = false;
        _importUnreadable = false;
        switch (chosen.Key)
        {
            case ExportKey:
                await ExportAsync([connection]);
                break;

            case OpenKey:
                await OpenAsync(connection);
                break;

            case EditKey:
                // Repainted first, so the menu is gone while the form loads.
                StateHasChanged();
                await EditAsync(connection);
                break;

            case DuplicateKey:
                await DuplicateAsync(connection);
                break;

            case RemoveKey:
                // The confirmation runs first; the row stays until the write agrees.
                _removing = _listed.Connections.SingleOrDefault(saved => saved.Id == connection);
                break;

            // If the connection has left the list, the guard fails and nothing happens.
            case FavoriteKey when _listed.Connections.SingleOrDefault(saved => saved.Id == connection) is { } saved:
                await OrganizeAsync(connection, new SetConnectionFavorite(connection, !saved.Favorite));
                break;

            case NoFolderKey:
                await OrganizeAsync(connection, new MoveConnectionToFolder(connection, null));
                break;

            case NewFolderKey:
                _newFolderFor = connection;
                break;

            case CopyNameKey or CopyServersKey when _listed.Connections.SingleOrDefault(saved => saved.Id == connection) is { } connectionToCopy:
                // The servers are copied tidied: " a, ,b " becomes "a,b".
                await Clipboard.WriteTextAsync(chosen.Key == CopyNameKey ? connectionToCopy.Name : Normalized(connectionToCopy.Servers), _leaving.Token);
                break;

            case var folder when folder.StartsWith(FolderKeyPrefix, StringComparison.Ordinal):
                // The folder name is the key with "folder:" cut off, so the chosen entry's exact
                // spelling is sent.
                await OrganizeAsync(connection, new MoveConnectionToFolder(connection, folder[FolderKeyPrefix.Length..]));
                break;
        }
    }

    /// <summary>Reads the list back and settles where the connection now sits, flagged gone when it no longer exists.</summary>
    private async Task OrganizeAsync(Guid id, Jalronor.Sdk.Application.Commands.ICommand<OrganizeAnswer> command)
    {
        // The refusal is checked only after the list is read again, so the list is up to date even
        // when the command was turned down.
        var answer = await Dispatcher.SendAsync(command, _leaving.Token);
        _listed = await Dispatcher.QueryAsync(new ListSavedConnections(), _leaving.Token);
        _gone = answer.Refusal == OrganizeRefusalReason.ConnectionGone;
        // Reveal runs on the new list, so moving a connection into a collapsed folder opens that
        // folder.
        Reveal(id);
        _focusList = true;
        _reveal = true;
    }

    private async Task ChooseOnFolderAsync(PopupLine chosen)
    {
        // Reads the folder before CloseMenu clears it.
        var folder = _folderMenuFor;
        CloseMenu();
        if (folder is null)
        {
            return;
        }

        _gone = false;
        _importUnreadable = false;
        switch (chosen.Key)
        {
            case RenameFolderKey:
                // Opens the name dialog in rename mode; _newFolderFor is left unset, so
                // NameFolderAsync renames.
                _renaming = folder;
                return;

            case DissolveFolderKey:
                await Dispatcher.SendAsync(new DissolveFolder(folder), _leaving.Token);
                _listed = await Dispatcher.QueryAsync(new ListSavedConnections(), _leaving.Token);
                // The dissolved name is dropped from _collapsed, so a later folder with that name
                // starts open.
                _collapsed.Remove(folder);
                _focusList = true;
                return;

            case ExportFolderKey when _listed is not null:
                // Exports every saved connection whose folder matches ignoring case, including any
                // that the search hides.
                await ExportAsync([.. _listed.Connections.Where(connection => string.Equals(connection.Folder, folder, StringComparison.OrdinalIgnoreCase)).Select(connection => connection.Id)]);
                return;
        }
    }

    /// <returns>Why creating or renaming the folder was turned down, or <see langword="null"/> when it was set and the dialog closed.</returns>
    private async Task<OrganizeRefusalReason?> NameFolderAsync(string name)
    {
        var connection = _newFolderFor;
        var renaming = _renaming;
        // Moving a connection into a new name creates that folder; with no connection waiting, the
        // dialog was opened to rename _renaming.
        var answer = connection is { } id
            ? await Dispatcher.SendAsync(new MoveConnectionToFolder(id, name), _leaving.Token)
            : await Dispatcher.SendAsync(new RenameFolder(renaming!, name), _leaving.Token);
        // Any refusal except "connection gone" keeps the dialog open and hands the reason back to
        // it; "connection gone" closes the dialog and shows the banner instead.
        if (answer.Refusal is { } reason and not OrganizeRefusalReason.ConnectionGone)
        {
            return reason;
        }

        CloseFolderDialog();
        _listed = await Dispatcher.QueryAsync(new ListSavedConnections(), _leaving.Token);
        _gone = answer.Refusal == OrganizeRefusalReason.ConnectionGone;
        // Clears the search so the moved connection or renamed folder is not hidden by the filter.
        _search = string.Empty;
        _focusList = true;
        _reveal = true;
        if (connection is { } moved)
        {
            Reveal(moved);
        }
        else if (renaming is not null)
        {
            // A collapsed folder stays collapsed under its new name: renaming a collapsed "Prod"
            // to " Live " records "Live" as collapsed.
            if (_collapsed.Remove(renaming))
            {
                _collapsed.Add(name.Trim());
            }

            SelectFolder(name);
        }

        // Repaints explicitly, since the caller is the dialog and not this component's own event.
        StateHasChanged();
        return null;
    }

    private void CloseFolderDialog()
    {
        _newFolderFor = null;
        _renaming = null;
    }

    private async Task DuplicateAsync(Guid id)
    {
        // The list is read again before the answer is checked, so a removed source disappears from
        // the list as well.
        var answer = await Dispatcher.SendAsync(new DuplicateConnection(id), _leaving.Token);
        _listed = await Dispatcher.QueryAsync(new ListSavedConnections(), _leaving.Token);
        // No copy comes back when the source no longer exists; the banner then reports it gone.
        if (answer.Copy is not { } copy)
        {
            _gone = true;
            return;
        }

        // Selected before its details are read, so the copy shows in the list while the form loads.
        _search = string.Empty;
        Reveal(copy.Id);
        _reveal = true;
        _editing = await Dispatcher.QueryAsync(new GetConnectionForEdit(copy.Id), _leaving.Token);
    }

    /// <summary>Tidies a list of servers: drops empty entries and the spaces around each.</summary>
    private static string Normalized(string servers) =>
        string.Join(',', servers.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));

    /// <summary>"Keep" dismisses the confirm; the row stays.</summary>
    private void KeepConnection() => _removing = null;

    /// <summary>"Remove" runs the command, then reads the list fresh so the row disappears.</summary>
    private async Task RemoveAsync()
    {
        if (_removing is not { } removing)
        {
            return;
        }

        _removing = null;

        // The row that takes the selection next is worked out before the removed one leaves the list.
        var before = Lines.Where(line => line.OptionId is not null).ToList();
        var at = before.FindIndex(line => line.OptionId == ConnectionLine.OptionOf(removing.Id));
        // The next choosable line wins, then the previous one: with [A, B, C], removing B selects
        // C and removing C selects B; a lone row leaves nothing, and SelectedLineOf then falls
        // back to the first line.
        var neighbour = at < 0
            ? null
            : before.ElementAtOrDefault(at + 1) ?? before.ElementAtOrDefault(at - 1);

        await Dispatcher.SendAsync(new RemoveConnection(removing.Id), _leaving.Token);
        _listed = await Dispatcher.QueryAsync(new ListSavedConnections(), _leaving.Token);
        // Set after the reload so the neighbour's option id refers to the fresh list.
        _selected = neighbour?.OptionId;
        _focusList = true;
        _reveal = true;
    }

    /// <summary>
    /// Uses Selected, so with no explicit choice, Enter opens the first connection in the list.
    /// </summary>
    private Task OpenSelectedAsync() =>
        Selected is { } id ? OpenAsync(id) : Task.CompletedTask;

    /// <summary>Opens the connection and pushes its page; a missing secret sends it to the form instead.</summary>
    private async Task OpenAsync(Guid id)
    {
        // Ignores a second open while the first is still running.
        if (_opening is not null)
        {
            return;
        }

        _refused = null;
        _gone = false;
        _importUnreadable = false;
        // A connection listed with missing secrets goes to the edit form instead of failing to
        // connect.
        if (_listed?.Connections.SingleOrDefault(connection => connection.Id == id) is { MissingSecrets: { Count: > 0 } })
        {
            await EditAsync(id);
            return;
        }

        _opening = id;
        try
        {
            var opened = await Open.OpenAsync(Dispatcher, id, _leaving.Token);
            if (opened.IsOpen)
            {
                // The id goes into the route in "D" format, with hyphens and no braces.
                Navigation.NavigateTo($"/connections/{id:D}");
                return;
            }

            // An unknown SSH host key with a key to show asks the user whether to trust it; other
            // refusals go to the banner.
            if (opened.Refusal is { Reason: ClusterRefusalReason.SshHostUnknown, HostKey: { } key })
            {
                _asked = (id, key);
                return;
            }

            _refused = opened;
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            // The window closed while the open was in flight.
        }
        finally
        {
            // Cleared on every path, including cancellation, so later opens are not blocked.
            _opening = null;
        }
    }

    private async Task TrustAsync(HostKeyView key)
    {
        if (_asked is not { } asked)
        {
            return;
        }

        // Cleared before awaiting, so the prompt closes at once and a second press finds nothing
        // to trust.
        _asked = null;
        await Dispatcher.SendAsync(new TrustHostKey(asked.Connection, key.Fingerprint), _leaving.Token);
        // Opens again once the fingerprint is trusted; OpenAsync handles any further refusal.
        await OpenAsync(asked.Connection);
    }

    private void KeepUntrusted() => _asked = null;

    private void OpenSettingsMenu() => _settingsMenu = true;

    private Task SignOutAsync() => Account.SignOutAsync();

    private async Task EditAsync(Guid id)
    {
        // The form opens as soon as _editing is non-null, and the razor side presumably reads this
        // field.
        _editing = await Dispatcher.QueryAsync(new GetConnectionForEdit(id), _leaving.Token);
        if (_editing is null)
        {
            // A null answer means no editable connection came back, so the list is read again to
            // match the store.
            _listed = await Dispatcher.QueryAsync(new ListSavedConnections(), _leaving.Token);
        }
    }

    private void OpenMoreMenu()
    {
        // Closes any row or folder menu so only the overflow menu is open.
        CloseMenu();
        _moreMenu = true;
    }

    private void CloseMoreMenu() => _moreMenu = false;

    private async Task ChooseMoreAsync(PopupLine chosen)
    {
        CloseMoreMenu();
        _gone = false;
        _refused = null;
        _importUnreadable = false;
        switch (chosen.Key)
        {
            // The guard skips export while the list has not loaded; the entry is hidden then
            // anyway.
            case ExportAllKey when _listed is not null:
                await ExportAsync([.. _listed.Connections.Select(connection => connection.Id)]);
                break;

            case ImportGarvotecKey:
                await PickAsync(ConnectionsFileKind.Garvotec);
                break;

            case ImportClientPropertiesKey:
                await PickAsync(ConnectionsFileKind.ClientProperties);
                break;

            case ImportKafKey:
                await PickAsync(ConnectionsFileKind.Kaf);
                break;
        }
    }

    /// <summary>Offers somewhere to write, writes, and names the file when one was chosen.</summary>
    private async Task ExportAsync(IReadOnlyList<Guid> ids)
    {
        // The export command receives only the ids; a null Path means no file was written, and
        // then no notice is shown.
        var exported = await Dispatcher.SendAsync(new ExportConnections(ids), _leaving.Token);
        if (exported.Path is { } written)
        {
            // Chooses the singular or plural message by exported.Count, naming the written path.
            Notifications.Succeed(exported.Count == 1
                ? Text["Welcome_ExportedOne", written]
                : Text["Welcome_ExportedMany", exported.Count, written]);
        }

        _focusList = true;
    }

    /// <summary>Finds the file to import, asking for one when it isn't where that kind usually lives, and reads it.</summary>
    private async Task PickAsync(ConnectionsFileKind kind)
    {
        // A Garvotec file is always chosen by hand. Other kinds are first looked for where they
        // usually live.
        var path = kind == ConnectionsFileKind.Garvotec
            ? null
            : (await Dispatcher.QueryAsync(new LocateConnectionsFile(kind), _leaving.Token)).Path;
        // Falls back to the file dialog when no file was found where that kind usually lives, or
        // for the Garvotec kind; if the dialog is dismissed, nothing happens.
        path ??= await Files.OpenAsync(KindsOf(kind), _leaving.Token);
        if (path is null)
        {
            return;
        }

        var reading = await Dispatcher.QueryAsync(new ReadConnectionsFile(path, kind), _leaving.Token);
        // A readable file opens the import chooser through _import; an unreadable one shows the
        // banner with wording for its kind.
        if (reading.IsReadable)
        {
            _import = (path, kind, reading);
        }
        else
        {
            _importUnreadable = true;
            _importUnreadableKind = kind;
        }
    }

    /// <summary>The kinds a file dialog offers for a file of that kind.</summary>
    private IReadOnlyList<FileKind> KindsOf(ConnectionsFileKind kind) => kind switch
    {
        ConnectionsFileKind.ClientProperties =>
        [
            new FileKind(Text["Welcome_PropertiesFiles"], [".properties"]),
            FileKind.Any,
        ],
        ConnectionsFileKind.Kaf =>
        [
            FileKind.Any,
            new FileKind(Text["Welcome_YamlFiles"], [".yaml", ".yml"]),
        ],
        _ =>
        [
            new FileKind(Text["Welcome_ExportFiles"], [".json"]),
            FileKind.Any,
        ],
    };

    /// <summary>Imports the chosen connections and selects the first one brought in; an unreadable file is flagged for the banner.</summary>
    private async Task ImportAsync(IReadOnlyList<ImportCandidate> chosen)
    {
        // Needs a pending file and no import already running.
        if (_import is not { } import || _importing)
        {
            return;
        }

        _importing = true;
        try
        {
            var answer = await Dispatcher.SendAsync(new ImportConnections(import.Path, chosen, import.Kind), _leaving.Token);
            // Closes the chooser whether or not anything was brought in, then records the banner
            // state from the answer.
            _import = null;
            _importUnreadable = answer.IsUnreadable;
            _importUnreadableKind = import.Kind;
            _listed = await Dispatcher.QueryAsync(new ListSavedConnections(), _leaving.Token);
            _search = string.Empty;
            if (answer.Imported.Count > 0)
            {
                // Selects the first imported connection, opening its folder, so the user sees
                // where the import landed.
                Reveal(answer.Imported[0]);
                _focusList = true;
                _reveal = true;
            }
        }
        finally
        {
            // Always released, so a failed import does not block the next one.
            _importing = false;
        }
    }

    private void CloseImport() => _import = null;

    private void Create() => _creating = true;

    private void Cancel()
    {
        // Closes the form in either mode, creating or editing.
        _creating = false;
        _editing = null;
    }

    /// <summary>Reads the list fresh, shows the new connection selected, and puts the focus back on the list.</summary>
    private async Task SavedAsync(Guid id)
    {
        // Reads the list before Reveal so the new or edited connection can be found.
        _listed = await Dispatcher.QueryAsync(new ListSavedConnections(), _leaving.Token);
        _creating = false;
        _editing = null;
        _search = string.Empty;
        Reveal(id);
        _focusList = true;
        _reveal = true;
    }

    /// <summary>The overflow button; it opens a menu rather than firing an action of its own.</summary>
    private RenderFragment More => builder =>
    {
        // The sequence numbers are fixed literals, as the Blazor renderer needs them stable from
        // render to render to diff the output.
        builder.OpenComponent<ToolbarButton>(0);
        builder.AddComponentParameter(1, "id", TheMore);
        builder.AddComponentParameter(2, "Label", (string)Text["Welcome_More"]);
        builder.AddComponentParameter(3, "Icon", "general/moreVertical");
        builder.AddComponentParameter(4, "aria-haspopup", "menu");
        // Tells assistive tools whether the overflow menu is open, following _moreMenu.
        builder.AddComponentParameter(5, "aria-expanded", _moreMenu ? "true" : "false");
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create(this, OpenMoreMenu));
        builder.CloseComponent();
    };

    /// <summary>The banner above the list: an unreadable import, a connection gone, or why the last open was turned down.</summary>
    private RenderFragment? OpenFailed => _importUnreadable
        ? (builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "welcome-banner");
            builder.OpenComponent<Banner>(2);
            builder.AddComponentParameter(3, "Kind", BannerKind.Error);
            builder.AddComponentParameter(4, "Inline", true);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, UnreadableImport)));
            builder.CloseComponent();
            builder.CloseElement();
        })
        : _gone
            ? (builder =>
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "welcome-banner");
                builder.OpenComponent<Banner>(2);
                builder.AddComponentParameter(3, "Kind", BannerKind.Error);
                builder.AddComponentParameter(4, "Inline", true);
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, (string)Text["Welcome_ConnectionGone"])));
                builder.CloseComponent();
                builder.CloseElement();
            })
            : _refused is { Refusal: { } refusal } refused
                ? (builder =>
                {
                    builder.OpenElement(0, "div");
                    builder.AddAttribute(1, "class", "welcome-banner");
                    builder.OpenComponent<Banner>(2);
                    builder.AddComponentParameter(3, "Kind", BannerKind.Error);
                    builder.AddComponentParameter(4, "Inline", true);
                    builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
                    {
                        // The failed connection's name is given only when the refusal names one;
                        // the refusal message follows either way.
                        if (refused.Connection is { } connection)
                        {
                            content.OpenElement(0, "span");
                            content.AddAttribute(1, "class", "welcome-open-failed");
                            content.AddContent(2, (string)Text["Welcome_OpenFailed", connection.Name]);
                            content.CloseElement();
                        }

                        content.OpenComponent<RefusalMessage>(3);
                        content.AddComponentParameter(4, "Refusal", refusal);
                        content.CloseComponent();
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                })
                : null;
}
