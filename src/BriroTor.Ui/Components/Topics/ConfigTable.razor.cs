/*
 * Renders a topic's configuration entries as a filtered table with keyboard selection, a context
 * menu and inline editing of values. The parent owns the edit draft: this component only proposes
 * changes through EditChanged, asks for saving through OnCommit and for resets through OnReset.
 * OnParametersSet compares the incoming draft and selection with the previous pass and sets
 * one-shot flags. OnAfterRenderAsync then consumes those flags to focus the text field or the
 * table, or to have the JS module scroll the selected row into view. The module is imported on
 * first render, gets "keep" for the table, and gets "release" on disposal.
 */
using BriroTor.Contracts.Topics;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Inputs;
using BriroTor.Ui.Primitives.Tables;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Globalization;

namespace BriroTor.Ui.Components.Topics;

/// <summary>
/// Настройки темы таблицей: имя, значение и источник. Свою запись можно сбросить, скрытую или только для чтения — лишь скопировать.
/// </summary>
public sealed partial class ConfigTable : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Passed to TableColumns as the key under which this table's column widths are kept.
    /// </summary>
    public const string Name = "config";

    private const string TheScript = "./_content/BriroTor.Ui/Components/Topics/ConfigTable.razor.js";
    /// <summary>
    /// Menu line keys; ChooseAsync dispatches on these values.
    /// </summary>
    private const string EditLine = "edit";
    private const string ResetLine = "reset";
    private const string CopyLine = "copy";

    /// <summary>
    /// Unique per instance so row ids built by RowId do not clash between several tables on one
    /// page; format N gives hex digits without hyphens.
    /// </summary>
    private readonly string _id = $"config-table-{Guid.NewGuid():N}";
    /// <summary>
    /// Default widths in pixels; Take replaces them with Widths from the parent, and Resized builds
    /// the value sent to OnResizeColumn.
    /// </summary>
    private readonly TableColumns _columns = new(Name,
    [
        ("name", 280),
        ("value", 300),
        ("origin", 100),
    ]);
    private ElementReference _table;

    private TextField? _field;

    [Parameter, EditorRequired]
    public required IReadOnlyList<ConfigEntryView> Entries { get; set; }

    [Parameter, EditorRequired]
    public required string Label { get; set; }

    [Parameter]
    public ConfigFilter Filter { get; set; } = ConfigFilter.None;

    [Parameter]
    public bool Stale { get; set; }

    [Parameter]
    public IReadOnlyDictionary<string, int>? Widths { get; set; }

    [Parameter]
    public EventCallback<ColumnWidth> OnResizeColumn { get; set; }

    /// <summary>Черновик правки: он, а не запись, есть источник правды о строке в редактировании.</summary>
    [Parameter]
    public ConfigEdit? Edit { get; set; }

    [Parameter]
    public EventCallback<ConfigEdit?> EditChanged { get; set; }

    [Parameter]
    public EventCallback<ConfigEdit> OnCommit { get; set; }

    [Parameter]
    public EventCallback<string> OnReset { get; set; }

    [Inject]
    private IStringLocalizer<ConfigTable> Text { get; set; } = default!;

    [Inject]
    private Clipboard Clipboard { get; set; } = default!;

    [Inject]
    private IJSRuntime Scripts { get; set; } = default!;

    /// <summary>
    /// Each access runs Filter.Apply again, so callers copy it to a local before looping.
    /// </summary>
    private IReadOnlyList<ConfigEntryView> Shown => Filter.Apply(Entries);

    /// <summary>Совпадения с поиском выделяются в имени. Подстроки сравниваются без регистра — как и сам поиск.</summary>
    private IReadOnlyList<(string Text, bool Match)> Pieces(string name)
    {
        if (!Filter.Searching)
        {
            return [(name, false)];
        }
        var pieces = new List<(string Text, bool Match)>();
        int from = 0;
        // Example: name "log.retention.ms" and search "RET" gives ("log.", false), ("ret", true),
        // ("ention.ms", false).
        int hit = name.IndexOf(Filter.Search, StringComparison.OrdinalIgnoreCase);
        while (hit >= 0)
        {
            if (hit > from)
            {
                pieces.Add((name[from..hit], false));
            }
            // The piece is cut from the name, not taken from Search, so the highlight keeps the
            // name's own casing.
            pieces.Add((name.Substring(hit, Filter.Search.Length), true));
            // Matches do not overlap: "aaa" searched for "aa" gives one match followed by "a".
            from = hit + Filter.Search.Length;
            hit = name.IndexOf(Filter.Search, from, StringComparison.OrdinalIgnoreCase);
        }
        if (from < name.Length)
        {
            pieces.Add((name[from..], false));
        }
        return pieces;
    }

    /// <summary>
    /// Any origin other than Topic or Broker is shown as the default label.
    /// </summary>
    private string OriginOf(ConfigEntryOrigin origin) => origin switch
    {
        ConfigEntryOrigin.Topic => Text["ConfigTable_OriginTopic"],
        ConfigEntryOrigin.Broker => Text["ConfigTable_OriginBroker"],
        _ => Text["ConfigTable_OriginDefault"],
    };

    /// <summary>id выбранной строки для <c>aria-activedescendant</c>.</summary>
    private string? ActiveRow
    {
        get
        {
            // The id follows the row's position in the filtered list; it is null when nothing is
            // selected or the selected row is filtered out.
            var shown = Shown;
            for (int at = 0; at < shown.Count; at++)
            {
                if (shown[at].Name == _selected)
                {
                    return RowId(at);
                }
            }
            return null;
        }
    }

    public async ValueTask DisposeAsync()
    {
        // The module is null if the import on first render never completed, so there is nothing to
        // release.
        if (_module is null)
        {
            return;
        }
        try
        {
            await _module.InvokeVoidAsync("release", _table);
            await _module.DisposeAsync();
        }
        catch (JSDisconnectedException)
        {
        }
    }
    /// <summary>
    /// Selection is kept by entry name, not by index, so it survives reordering and filter changes.
    /// </summary>
    private string? _selected;
    /// <summary>
    /// Name of the row whose menu is open; null, together with _menuAt, means the menu is closed.
    /// </summary>
    private string? _menuFor;
    private IJSObjectReference? _module;

    /// <summary>Где открыто меню: у курсора или рядом со строкой.</summary>
    private PopupOrigin? _menuAt;

    /// <summary>
    /// Name of the draft that accepts typing, meaning one that is not saving; compared on each pass
    /// to detect when editing starts or stops.
    /// </summary>
    private string? _typing;

    /// <summary>Открытая на прошлом проходе строка правки: нужна, чтобы заметить её закрытие.</summary>
    private string? _open;

    private bool _focusField;

    /// <summary>Вернуть фокус таблице: правка строки закончилась.</summary>
    private bool _focusTable;

    /// <summary>Прокрутить к выбранной строке после отрисовки.</summary>
    private bool _reveal;

    /// <summary>Где выбранная строка стояла на прошлом проходе: так видно, что она сместилась.</summary>
    private int _selectedAt = -1;

    protected override void OnParametersSet()
    {
        _columns.Take(Widths);
        // Example: a draft for "x" with Saving false sets _focusField. When Saving turns true,
        // typing becomes null and _focusTable is set. When the draft then goes away, only _open
        // changes, which requests a reveal.
        string? typing = Edit is { Saving: false } edit ? edit.Name : null;
        if (typing != _typing)
        {
            _focusField = typing is not null;
            _focusTable = typing is null && _typing is not null;
            _typing = typing;
        }
        string? open = Edit?.Name;
        if (open != _open)
        {
            // Uses |= so a reveal requested earlier and not yet performed is not cancelled.
            _reveal |= open is null && _open is not null;
            _open = open;
        }
        // A selected row that changed position (for example after a filter change) is scrolled to;
        // -1 means it is not shown and requests nothing.
        int at = IndexOfSelected();
        if (_selected is not null && at >= 0 && at != _selectedAt)
        {
            _reveal = true;
        }
        _selectedAt = at;
    }

    private int IndexOfSelected() { var shown = Shown; for (int at = 0; at < shown.Count; at++) { if (shown[at].Name == _selected) { return at; } } return -1; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // JS interop and the _table reference are only usable after the first render.
            _module = await Scripts.InvokeAsync<IJSObjectReference>("import", TheScript);
            await _module.InvokeVoidAsync("keep", _table);
        }
        // The edit field may not exist yet; the flag then stays set and is retried after the next
        // render.
        if (_focusField && _field is not null)
        {
            _focusField = false;
            await _field.FocusAsync();
        }
        if (_focusTable)
        {
            _focusTable = false;
            await _table.FocusAsync();
        }
        // If the module is not loaded yet, the flag stays set until a later render.
        if (_reveal && _module is not null)
        {
            _reveal = false;
            await _module.InvokeVoidAsync("reveal", _table);
        }
    }

    /// <summary>Скрытые и только для чтения записи не правятся.</summary>
    private static bool IsEditable(ConfigEntryView entry) => !entry.IsHidden && !entry.IsReadOnly;

    /// <summary>
    /// Invariant culture keeps the index digits of the id independent of the user's locale.
    /// </summary>
    private string RowId(int at) => string.Create(CultureInfo.InvariantCulture, $"{_id}-{at}");

    private void Select(string name) => _selected = name;

    /// <summary>Выбрать строку и, если она правится, открыть черновик с её значением.</summary>
    private Task OpenEditAsync(ConfigEntryView entry)
    {
        // The row is selected even when it cannot be edited.
        _selected = entry.Name;
        if (!IsEditable(entry))
        {
            return Task.CompletedTask;
        }
        // A null value starts the draft as an empty string.
        return EditChanged.InvokeAsync(new ConfigEdit { Name = entry.Name, Value = entry.Value ?? string.Empty });
    }

    private Task TypeAsync(string value)
    {
        var edit = Edit;
        // Each keystroke clears the previous error; without a draft the input is ignored.
        return edit is null ? Task.CompletedTask : EditChanged.InvokeAsync(edit with { Value = value, Error = null });
    }

    private Task EditKeyAsync(KeyboardEventArgs pressed) => pressed.Key switch
    {
        "Enter" when Edit is { Saving: false } open => OnCommit.InvokeAsync(open),
        "Escape" when Edit is not null => EditChanged.InvokeAsync(null),
        _ => Task.CompletedTask,
    };

    private async Task PressAsync(KeyboardEventArgs pressed)
    {
        var shown = Shown;
        int at = -1;
        // The loop does not stop on a match, so with duplicate names the last one wins.
        for (int i = 0; i < shown.Count; i++)
        {
            if (shown[i].Name == _selected)
            {
                at = i;
            }
        }
        switch (pressed.Key)
        {
            case "Enter" or "F2" when at >= 0:
                await OpenEditAsync(shown[at]);
                break;
            case "ContextMenu" when at >= 0:
            // Shift+F10 opens the same menu as the ContextMenu key, anchored beside the row
            // instead of at a pointer.
            case "F10" when pressed.ShiftKey && at >= 0:
                _menuFor = shown[at].Name;
                _menuAt = PopupOrigin.Beside(RowId(at));
                break;
            case "ArrowDown" or "ArrowUp" when shown.Count > 0:
                // With nothing selected, either arrow selects the first row; otherwise the move is
                // clamped, so ArrowUp on row 0 stays on row 0.
                int reach = at < 0 ? 0 : Math.Clamp(at + (pressed.Key == "ArrowDown" ? 1 : -1), 0, shown.Count - 1);
                _selected = shown[reach].Name;
                _reveal = true;
                break;
        }
    }

    private void OpenMenuAt(string name, MouseEventArgs pointer)
    {
        _selected = name;
        _menuFor = name;
        // A right-click selects the row and anchors the menu at the pointer position.
        _menuAt = PopupOrigin.At(pointer.ClientX, pointer.ClientY);
    }

    /// <summary>Копировать имя можно всегда; правка — если строка правится; сброс — только у своей записи.</summary>
    private IReadOnlyList<PopupCell> MenuOf(ConfigEntryView entry)
    {
        var copy = new PopupLine { Key = CopyLine, Label = Text["ConfigTable_CopyName"], Icon = "general/copy" };
        if (!IsEditable(entry))
        {
            return [copy];
        }
        var edit = new PopupLine { Key = EditLine, Label = Text["ConfigTable_EditValue"], Icon = "general/edit" };
        // Reset is offered only for entries whose origin is Topic.
        return entry.Origin switch
        {
            ConfigEntryOrigin.Topic => [edit, new PopupLine { Key = ResetLine, Label = Text["ConfigTable_Reset"] }, new PopupSeparator(), copy],
            _ => [edit, new PopupSeparator(), copy],
        };
    }

    private void CloseMenu()
    {
        _menuFor = null;
        _menuAt = null;
    }

    private async Task ChooseAsync(PopupLine chosen)
    {
        // The name is captured first because CloseMenu clears _menuFor.
        var name = _menuFor;
        CloseMenu();
        // Looks the entry up in Entries rather than Shown, so a filter change while the menu is
        // open does not lose it; if the entry no longer exists, the choice is dropped.
        var entry = Entries.FirstOrDefault(entry => entry.Name == name);
        if (entry is null)
        {
            return;
        }
        switch (chosen.Key)
        {
            case EditLine:
                await OpenEditAsync(entry);
                break;
            case ResetLine:
                await OnReset.InvokeAsync(entry.Name);
                break;
            case CopyLine:
                await Clipboard.WriteTextAsync(entry.Name);
                break;
        }
    }

    /// <summary>
    /// Resized turns the new width into a ColumnWidth that the parent stores and passes back
    /// through Widths.
    /// </summary>
    private Task ResizeAsync(string column, int width) => OnResizeColumn.InvokeAsync(_columns.Resized(column, width));
}
