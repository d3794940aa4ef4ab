/*
 * Builds the connections popup as a flat list of cells handed to a shared Popup component, and
 * maps the popup's events back to connection ids. Each render rebuilds that list from Connections,
 * filtered by the search text the popup reports through OnSearch and grouped by ConnectionShelves.
 * Choosing a line raises OnChoose with its id, or OnCloseConnection for the closing line. A line's
 * side action raises OnOpenInNewTab.
 */
using BriroTor.Ui.Components.Connections;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Feedback;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Shell;

// The connections popup: a header, a search box, a line for every connection (favourites, loose
// ones, then each folder under its separator) and a closing line for the current connection.
public sealed class ConnectionsPopup : ComponentBase
{
    private const int TheWidth = 253;

    // The close line's key — connection keys are Guids, so it cannot clash with one.
    private const string CloseKey = "close";

    /// <summary>Every connection; the search filters them.</summary>
    [Parameter, EditorRequired] public required IReadOnlyList<ConnectionEntry> Connections { get; set; }

    /// <summary>The connections already open; they are checked and offer no open-in-new-tab action.</summary>
    [Parameter] public IReadOnlyCollection<Guid> Open { get; set; } = [];

    [Parameter] public PopupOrigin Origin { get; set; }

    [Parameter] public EventCallback<Guid> OnChoose { get; set; }

    [Parameter] public EventCallback<Guid> OnOpenInNewTab { get; set; }

    [Parameter] public EventCallback OnCloseConnection { get; set; }

    [Parameter] public EventCallback OnClose { get; set; }

    /// <summary>
    /// Starts empty, and an empty string is contained in every name, so the full list shows until
    /// the user types.
    /// </summary>
    private string _search = string.Empty;

    [Inject] private IStringLocalizer<ConnectionsPopup> Text { get; set; } = default!;

    /// <summary>
    /// Order is header, search box, favourites, loose connections, each folder after a separator
    /// carrying its name, then an unlabelled separator and the close line.
    /// </summary>
    private IReadOnlyList<PopupCell> Cells =>
    [
        new PopupHeader { Text = Text["ConnectionsPopup_Title"] },
        new PopupSearch { Placeholder = Text["ConnectionsPopup_Search"], Value = _search },
        .. Shelved.Favorites.Select(LineOf),
        .. Shelved.Loose.Select(LineOf),
        .. Shelved.Folders.SelectMany(IEnumerable<PopupCell> (folder) =>
            [new PopupSeparator { Label = folder.Name }, .. folder.Connections.Select(LineOf)]),
        new PopupSeparator(),
        new PopupLine { Key = CloseKey, Label = Text["ConnectionsPopup_Close"] }
    ];

    /// <summary>
    /// Case-insensitive substring match on Name, so "prod" keeps "Production". The filter is
    /// recomputed on each of its three uses in Cells.
    /// </summary>
    private ConnectionShelves<ConnectionEntry> Shelved =>
        ConnectionShelves<ConnectionEntry>.Of(Connections.Where(connection => connection.Name.Contains(_search,
        StringComparison.OrdinalIgnoreCase)), connection => connection.Folder, connection => connection.Favorite);

    private PopupLine LineOf(ConnectionEntry connection)
    {
        return new PopupLine
        {
            Key = connection.Id.ToString("D"),
            Label = connection.Name,
            Project = new PopupProject
            {
                Initials = connection.Initials,
                Color = connection.Color,
                Path = connection.Servers,
                Favorite = connection.Favorite
            },
            Checked = Open.Contains(connection.Id),
            Action = Open.Contains(connection.Id) || !OnOpenInNewTab.HasDelegate ? null : new PopupLineAction
            {
                Icon = "general/openNewTab",
                Label = Text["ConnectionsPopup_OpenInNewTab"]
            }
        };
    }

    /// <summary>
    /// TryParse makes a line whose key isn't a Guid, such as the close line, do nothing here.
    /// </summary>
    private Task OpenInNewTabAsync(PopupLine line) =>
        Guid.TryParse(line.Key, out var id) ? OnOpenInNewTab.InvokeAsync(id) : Task.CompletedTask;

    /// <summary>
    /// No explicit re-render is needed. The callback is created with this component as receiver, so
    /// handling it re-renders, and Cells picks up the new filter.
    /// </summary>
    private void Search(string search) => _search = search;

    /// <summary>
    /// Every other line comes from LineOf with a "D"-formatted Guid key, so Guid.Parse succeeds for
    /// them.
    /// </summary>
    private Task ChooseAsync(PopupLine line) =>
        line.Key == CloseKey ? OnCloseConnection.InvokeAsync() : OnChoose.InvokeAsync(Guid.Parse(line.Key));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Popup>(0);
        builder.AddComponentParameter(1, "Cells", Cells);
        // The cast passes the localized text itself rather than the LocalizedString wrapper.
        builder.AddComponentParameter(2, "Label", (string)Text["ConnectionsPopup_Title"]);
        builder.AddComponentParameter(3, "Width", (int?)TheWidth);
        builder.AddComponentParameter(4, "Resizable", true);
        builder.AddComponentParameter(5, "Origin", Origin);
        builder.AddComponentParameter(6, "OnChoose", EventCallback.Factory.Create<PopupLine>(this, ChooseAsync));
        builder.AddComponentParameter(7, "OnAction", EventCallback.Factory.Create<PopupLine>(this, OpenInNewTabAsync));
        builder.AddComponentParameter(8, "OnSearch", EventCallback.Factory.Create<string>(this, Search));
        builder.AddComponentParameter(9, "OnClose", EventCallback.Factory.Create(this, OnClose));
        builder.CloseComponent();
    }
}
