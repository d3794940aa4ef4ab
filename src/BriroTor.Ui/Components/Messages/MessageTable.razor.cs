using BriroTor.Contracts.Messages;
using BriroTor.Ui.Primitives.Tables;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Globalization;

namespace BriroTor.Ui.Components.Messages;

/// <summary>
/// Shows a set of messages read from a topic: partition, offset, the three-state
/// timestamp, a code-looking key and value that keep their shape, then size.
/// Rows are selected by a click or the arrow keys and open on Enter or a
/// double-click.
/// </summary>
public sealed class MessageTable : ComponentBase, IAsyncDisposable
{
  /// <summary>The name the table's column widths are kept under.</summary>
  public const string Name = "messages";

  private const string TheScript = "./_content/BriroTor.Ui/Components/Messages/MessageTable.razor.js";

  /// <summary>
  /// The timestamp as shown, in the user's own zone. The instant is kept in
  /// full in <see cref="MessageRow.Timestamp"/>, unchanged; this only chooses the
  /// zone it is shown in, rather than the writer's own offset. The offset is left
  /// out of the text.
  /// </summary>
  private const string TimestampFormat = "yyyy-MM-dd HH:mm:ss.fff";

  private readonly TableColumns _columns = new(
    "messages",
    ("partition", 80),
    ("offset", 100),
    ("timestamp", 180),
    ("key", 200),
    ("value", 300),
    ("size", 80));

  /// <summary>
  /// A fresh GUID per instance keeps row ids unique on a page holding more than one table.
  /// </summary>
  private readonly string _id = $"message-table-{Guid.NewGuid():N}";

  private ElementReference _table;
  private IJSObjectReference? _module;
  private string? _selected;
  private (int Partition, long Offset)? _chosen;
  private bool _reveal;

  [Inject]
  private IStringLocalizer<MessageTable> Text { get; set; } = default!;

  [Inject]
  private TimeProvider Clock { get; set; } = default!;

  [Inject]
  private IJSRuntime Scripts { get; set; } = default!;

  /// <summary>The id of the selected row, for <c>aria-activedescendant</c>.</summary>
  private string? ActiveRow
  {
    // Finds the row by key on every render; returns null when nothing is selected or the selected
    // message is not shown.
    get
    {
      for (var index = 0; index < Messages.Count; index++)
      {
        if (KeyOf(Messages[index]) == _selected)
        {
          return RowId(index);
        }
      }

      return null;
    }
  }

  /// <summary>The messages shown, in the order given.</summary>
  [Parameter, EditorRequired]
  public required IReadOnlyList<MessageRow> Messages { get; set; }

  /// <summary>The label for the table's region, aloud and at the head of the results.</summary>
  [Parameter, EditorRequired]
  public required string Label { get; set; }

  /// <summary>
  /// Whether the messages are from an earlier read, so the table is marked
  /// stale.
  /// </summary>
  [Parameter]
  public bool Stale { get; set; }

  /// <summary>
  /// The message to bring into view and select, when another part of the page
  /// should say which one a link means, or <see langword="null"/> when this
  /// table has nothing to place.
  /// </summary>
  /// <remarks>
  /// The partition travels with the offset because offsets are counted per
  /// partition; the pair is the message.
  /// </remarks>
  [Parameter]
  public (int Partition, long Offset)? Chosen { get; set; }

  /// <summary>
  /// Raised when a row is opened, by a double-click or Enter; a click or the
  /// arrow keys only select.
  /// </summary>
  [Parameter]
  public EventCallback<MessageRow> OnOpen { get; set; }

  /// <summary>
  /// The column widths the user has set, by column name. Anything missing keeps
  /// its default; see <see cref="BriroTor.Contracts.Layout.WindowLayoutView.Columns"/>.
  /// </summary>
  [Parameter]
  public IReadOnlyDictionary<string, int>? Widths { get; set; }

  /// <summary>
  /// Raised when the user drops a column border, with the new width. What to
  /// do with it is the owner's; this component only asks.
  /// </summary>
  [Parameter]
  public EventCallback<ColumnWidth> OnResizeColumn { get; set; }

  /// <inheritdoc />
  public async ValueTask DisposeAsync()
  {
    // Nothing was imported when the component never rendered, so there is nothing to release.
    if (_module is null)
    {
      return;
    }

    try
    {
      // Releases what keep set up on this element, before the module itself is disposed.
      await _module.InvokeVoidAsync("release", _table);
      await _module.DisposeAsync();
    }
    catch (JSDisconnectedException)
    {
      // The circuit is gone; there is nothing left to release.
    }
  }

  /// <inheritdoc />
  protected override void OnParametersSet()
  {
    // Saved widths are taken on every parameter set, so a change from the owner shows on the next
    // render.
    _columns.Take(Widths);

    // Selection belongs to this component rather than to its owner, because a
    // table can hold many selectable rows no one keeps an index of; the owner
    // sees only which message was opened.
    if (Chosen != _chosen)
    {
      _chosen = Chosen;
      if (Chosen is { } wanted &&
        Messages.FirstOrDefault(message =>
          message.Partition == wanted.Partition && message.Offset == wanted.Offset) is { } chosen)
      {
        _selected = KeyOf(chosen);
        _reveal = true;
      }
    }

    // A selection whose message has left the list is dropped, so Enter cannot open it and no row
    // claims it in aria-activedescendant.
    if (_selected is not null && !Messages.Any(message => KeyOf(message) == _selected))
    {
      _selected = null;
    }
  }

  /// <inheritdoc />
  protected override async Task OnAfterRenderAsync(bool firstRender)
  {
    if (firstRender)
    {
      // The module is imported once, after the first render, because the element reference has no
      // element until then.
      _module = await Scripts.InvokeAsync<IJSObjectReference>("import", TheScript);
      await _module.InvokeVoidAsync("keep", _table);
    }

    // Scrolled only once the selected row is on the page.
    if (_reveal && _module is not null)
    {
      _reveal = false;
      await _module.InvokeVoidAsync("reveal", _table);
    }
  }

  /// <inheritdoc />
  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    builder.OpenElement(0, "div");
    builder.AddAttribute(1, "style", _columns.Style);
    builder.AddAttribute(2, "class", "message-table " + (Stale ? "message-table-stale" : null));
    builder.AddAttribute(3, "role", "grid");
    builder.AddAttribute(4, "tabindex", "0");
    builder.AddAttribute(5, "aria-label", Label);
    // The header counts as a row, so 3 messages give an aria-rowcount of 4.
    builder.AddAttribute(6, "aria-rowcount", Messages.Count + 1);
    builder.AddAttribute(7, "aria-activedescendant", ActiveRow);
    builder.AddAttribute(8, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, PressAsync));
    builder.AddElementReferenceCapture(9, reference => _table = reference);

    builder.OpenComponent<TableRow>(10);
    builder.AddComponentParameter(11, "Header", true);
    builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(header =>
    {
      HeaderCell(header, 0, "partition", "MessageTable_Partition");
      HeaderCell(header, 1, "offset", "MessageTable_Offset");
      HeaderCell(header, 2, "timestamp", "MessageTable_Timestamp");
      HeaderCell(header, 3, "key", "MessageTable_Key");
      HeaderCell(header, 4, "value", "MessageTable_Value");
      HeaderCell(header, 5, "size", "MessageTable_Size", "message-table-size");
    }));
    builder.CloseComponent();

    for (var index = 0; index < Messages.Count; index++)
    {
      var at = index;
      var message = Messages[at];
      var key = KeyOf(message);

      builder.OpenComponent<TableRow>(13);
      builder.AddComponentParameter(14, "Selected", key == _selected);
      builder.AddComponentParameter(15, "id", RowId(at));
      builder.AddComponentParameter(16, "aria-selected", key == _selected ? "true" : "false");
      builder.AddComponentParameter(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Select(key)));
      builder.AddComponentParameter(18, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenAsync(message)));
      builder.AddComponentParameter(19, "ChildContent", (RenderFragment)(row => Cells(row, message)));
      // Rows are keyed by message rather than by position, so a row keeps its component when the
      // list shifts.
      builder.SetKey(key);
      builder.CloseComponent();
    }

    builder.CloseElement();
  }

  private void HeaderCell(RenderTreeBuilder builder, int sequence, string column, string resource, string? className = null)
  {
    string label = Text[resource];

    // A region gives each header cell its own sequence numbers, so the sequence numbers inside
    // this method repeat safely across the six calls.
    builder.OpenRegion(sequence);
    builder.OpenComponent<TableCell>(0);
    if (className is not null)
    {
      builder.AddComponentParameter(1, "Class", className);
    }

    builder.AddComponentParameter(2, "role", "columnheader");
    builder.AddComponentParameter(3, "Width", _columns.WidthOf(column));
    builder.AddComponentParameter(4, "Column", label);
    // The column name is captured per cell, so each border reports the column it belongs to.
    builder.AddComponentParameter(5, "OnResize", EventCallback.Factory.Create<int>(this, width => ResizeAsync(column, width)));
    builder.AddComponentParameter(6, "ChildContent", Content(label));
    builder.CloseComponent();
    builder.CloseRegion();
  }

  private void Cells(RenderTreeBuilder builder, MessageRow message)
  {
    builder.OpenComponent<TableCell>(0);
    builder.AddComponentParameter(1, "role", "gridcell");
    // Partitions use the user's culture, unlike offsets.
    builder.AddComponentParameter(2, "ChildContent", Content(message.Partition.ToString(CultureInfo.CurrentCulture)));
    builder.CloseComponent();

    builder.OpenComponent<TableCell>(3);
    builder.AddComponentParameter(4, "role", "gridcell");
    // Offsets are shown without digit grouping, so they read the same in every locale and can be
    // copied back as numbers.
    builder.AddComponentParameter(5, "ChildContent", Content(message.Offset.ToString(CultureInfo.InvariantCulture)));
    builder.CloseComponent();

    builder.OpenComponent<TableCell>(6);
    builder.AddComponentParameter(7, "role", "gridcell");
    // The tooltip names the timestamp's kind; any kind other than the two named ones reads as
    // unavailable.
    builder.AddComponentParameter(8, "title", TimestampKindOf(message));
    builder.AddComponentParameter(9, "ChildContent", Content(Shown(message.Timestamp)));
    builder.CloseComponent();

    builder.OpenComponent<TableCell>(10);
    builder.AddComponentParameter(11, "Class", "message-table-code " + PayloadClass(message.Key));
    builder.AddComponentParameter(12, "role", "gridcell");
    builder.AddComponentParameter(13, "title", Shown(message.Key));
    builder.AddComponentParameter(14, "ChildContent", Content(Shown(message.Key)));
    builder.CloseComponent();

    builder.OpenComponent<TableCell>(15);
    builder.AddComponentParameter(16, "Class", "message-table-code " + PayloadClass(message.Value));
    builder.AddComponentParameter(17, "role", "gridcell");
    builder.AddComponentParameter(18, "title", Shown(message.Value));
    builder.AddComponentParameter(19, "ChildContent", Content(Shown(message.Value)));
    builder.CloseComponent();

    builder.OpenComponent<TableCell>(20);
    builder.AddComponentParameter(21, "Class", "message-table-size");
    builder.AddComponentParameter(22, "role", "gridcell");
    builder.AddComponentParameter(23, "ChildContent", (RenderFragment)(content => content.AddContent(0, message.SizeShown)));
    builder.CloseComponent();
  }

  private static RenderFragment Content(string? text) =>
    builder => builder.AddContent(0, text);

  /// <summary>
  /// Partition and offset together name a message, since offsets repeat across partitions. The
  /// invariant culture keeps the key the same under any user locale; partition 2, offset 1500 gives
  /// "2:1500".
  /// </summary>
  private static string KeyOf(MessageRow message) =>
    string.Create(CultureInfo.InvariantCulture, $"{message.Partition}:{message.Offset}");

  /// <summary>
  /// Null and Empty payloads are styled as secondary so their localized placeholder is not read as
  /// data.
  /// </summary>
  private static string? PayloadClass(PayloadView payload) =>
    payload.Kind == PayloadViewKind.Text ? null : "message-table-secondary";

  /// <summary>
  /// Row ids use the position and the per-instance prefix, so two tables on one page never share an
  /// element id.
  /// </summary>
  private string RowId(int at) =>
    string.Create(CultureInfo.InvariantCulture, $"{_id}-{at}");

  /// <summary>
  /// The text a value shows, apart from its own: the two states with no text of
  /// their own are named here, in the user's language.
  /// </summary>
  private string Shown(PayloadView payload) => payload.Kind switch
  {
    PayloadViewKind.Null => Text["MessageTable_Null"],
    PayloadViewKind.Empty => Text["MessageTable_Empty"],
    _ => payload.Summary,
  };

  /// <summary>
  /// A missing timestamp shows as empty text. The instant is only shifted to the user's zone, so
  /// 12:00 at +00:00 shows as 14:00 in a +02:00 zone.
  /// </summary>
  private string Shown(DateTimeOffset? timestamp) =>
    timestamp is { } shown
    ? TimeZoneInfo.ConvertTime(shown, Clock.LocalTimeZone).ToString(TimestampFormat, CultureInfo.InvariantCulture)
    : string.Empty;

  private string TimestampKindOf(MessageRow message) => message.TimestampKind switch
  {
    MessageTimestampKind.Created => Text["MessageTable_Created"],
    MessageTimestampKind.Logged => Text["MessageTable_Logged"],
    _ => Text["MessageTable_Unavailable"],
  };

  private void Select(string key)
  {
    _selected = key;
  }

  /// <summary>
  /// Opening also selects, so a double-click leaves the opened row selected.
  /// </summary>
  private Task OpenAsync(MessageRow message)
  {
    _selected = KeyOf(message);
    return OnOpen.InvokeAsync(message);
  }

  private Task PressAsync(KeyboardEventArgs pressed)
  {
    if (pressed.Key == "Enter")
    {
      // Enter opens only the selected row; with no selection, or when the selected message is no
      // longer in the list, nothing is raised.
      return Messages.FirstOrDefault(message => KeyOf(message) == _selected) is { } chosen
        ? OnOpen.InvokeAsync(chosen)
        : Task.CompletedTask;
    }

    if (Messages.Count == 0 || pressed.Key is not ("ArrowDown" or "ArrowUp"))
    {
      return Task.CompletedTask;
    }

    // The loop does not stop at a match; keys are built from partition and offset, so when two
    // rows share a pair, the last one counts as current.
    var current = -1;
    for (var index = 0; index < Messages.Count; index++)
    {
      if (KeyOf(Messages[index]) == _selected)
      {
        current = index;
      }
    }

    var step = pressed.Key == "ArrowDown" ? 1 : -1;
    // With nothing selected, either arrow selects the first row; otherwise the move stops at
    // either end. With 5 rows, ArrowDown on index 4 stays at 4 and ArrowUp on index 0 stays at 0.
    var to = current < 0 ? 0 : Math.Clamp(current + step, 0, Messages.Count - 1);
    _selected = KeyOf(Messages[to]);
    // The keyboard can move the selection off screen, so the next render scrolls the selected row
    // back into view.
    _reveal = true;
    return Task.CompletedTask;
  }

  /// <summary>
  /// Only reports the new width; the owner decides whether it is kept and passed back through
  /// Widths.
  /// </summary>
  private Task ResizeAsync(string column, int width) =>
    OnResizeColumn.InvokeAsync(_columns.Resized(column, width));
}
