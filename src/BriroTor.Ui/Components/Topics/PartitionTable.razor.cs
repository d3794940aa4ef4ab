using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Jalronor.Sdk.ApiClient;
using BriroTor.Contracts.Topics;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;
using BriroTor.Ui.Primitives.Tables;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace BriroTor.Ui.Components.Topics;

/// <summary>
///   Every partition of a topic — leader, replicas, in-sync replicas, both offsets,
///   messages and size. Under-replication, a leader that is not the preferred one, a
///   missing leader and a reassignment are flagged by an icon or a word with a
///   <c>title</c> that explains them, and an unmeasured size is a dash with its reason.
/// </summary>
public sealed class PartitionTable : ComponentBase, IAsyncDisposable
{
   /// <summary>Every partition table in the application shares this name — users reshape it once.</summary>
   public const string Name = "partitions";

   const string TheScript = "./_content/BriroTor.Ui/Components/Topics/PartitionTable.razor.js";

   /// <summary>The attribute this component's scoped stylesheet selects on.</summary>
   const string Scope = "b-9xju4gefh0";

   static readonly (string Column, string Heading, bool Numeric)[] Headings =
   [
      ("partition", "PartitionTable_Partition", true),
      ("leader", "PartitionTable_Leader", true),
      ("replicas", "PartitionTable_Replicas", false),
      ("inSync", "PartitionTable_InSync", false),
      ("startOffset", "PartitionTable_StartOffset", true),
      ("endOffset", "PartitionTable_EndOffset", true),
      ("messages", "PartitionTable_Messages", true),
      ("size", "PartitionTable_Size", true),
   ];

   /// <summary>
   /// Must list the same column names as Headings; widths are looked up by those names.
   /// </summary>
   readonly TableColumns _columns = new(
      Name,
      ("partition", 80),
      ("leader", 130),
      ("replicas", 140),
      ("inSync", 140),
      ("startOffset", 120),
      ("endOffset", 120),
      ("messages", 120),
      ("size", 110));

   /// <summary>
   /// A fresh id per instance keeps row ids apart when several tables on one page show the same
   /// partition numbers.
   /// </summary>
   readonly string _id = $"partition-table-{Guid.NewGuid():N}";

   ElementReference _table;
   IJSObjectReference? _module;
   SortedSet<int> _selected = [];
   int? _anchor;
   int? _cursor;
   bool _reveal;

   [Parameter, EditorRequired]
   public required IReadOnlyList<PartitionView> Partitions { get; set; }

   /// <summary>Names the grid for assistive technology.</summary>
   [Parameter, EditorRequired]
   public required string Label { get; set; }

   /// <summary>Why sizes are missing, shown as the title of a size cell that has none.</summary>
   [Parameter]
   public SizeUnavailable SizeUnavailable { get; set; }

   [Parameter]
   public bool Stale { get; set; }

   [Parameter]
   public EventCallback<IReadOnlyList<int>> SelectedChanged { get; set; }

   [Parameter]
   public EventCallback<PartitionMenuRequest> OnMenu { get; set; }

   /// <summary>The separately saved columns, when the pages that host this table reshaped them.</summary>
   [Parameter]
   public IReadOnlyDictionary<string, int>? Widths { get; set; }

   [Parameter]
   public EventCallback<ColumnWidth> OnResizeColumn { get; set; }

   [Inject] IStringLocalizer<PartitionTable> Text { get; set; } = null!;
   [Inject] IJSRuntime Scripts { get; set; } = null!;

   /// <summary>The row the keyboard cursor sits on, while that row is selected.</summary>
   string? ActiveRow => _cursor is int focused && _selected.Contains(focused) ? RowId(focused) : null;

   public async ValueTask DisposeAsync()
   {
      // Nothing was imported, so there is nothing to release.
      if (_module is null) return;

      try
      {
         // Released before the module is disposed, since release is called through it.
         await _module.InvokeVoidAsync("release", _table);
         await _module.DisposeAsync();
      }
      catch (JSDisconnectedException) { }
   }

   protected override async Task OnParametersSetAsync()
   {
      // Saved widths are applied on every parameter set, so a change from the hosting page takes
      // effect here.
      _columns.Take(Widths);

      // Readings come and go as the owner loads and refreshes, so the selection must not
      // outlive a partition the owner stopped reporting.
      var shown = Partitions.Select(p => p.Number).ToHashSet();

      // Rebuilt only when something vanished, so SelectedChanged is not raised on every parameter
      // set.
      if (_selected.Any(number => !shown.Contains(number)))
      {
         var remaining = new SortedSet<int>();
         foreach (var number in _selected.Where(shown.Contains)) remaining.Add(number);

         _selected = remaining;
         await SelectedChanged.InvokeAsync(remaining.ToArray());
      }
   }

   protected override async Task OnAfterRenderAsync(bool firstRender)
   {
      if (firstRender)
      {
         // Imported only after the first render, because _table refers to an element only once it
         // exists.
         _module = await Scripts.InvokeAsync<IJSObjectReference>("import", TheScript);

         await _module.InvokeVoidAsync("keep", _table);
      }

      // Scroll the cursor's row into view once the keyboard moved it.
      if (_reveal && _module is not null)
      {
         // Cleared first so a later render does not scroll again unless the keyboard moves the
         // cursor once more.
         _reveal = false;
         await _module.InvokeVoidAsync("reveal", _table);
      }
   }

   protected override void BuildRenderTree(RenderTreeBuilder builder)
   {
      builder.OpenElement(0, "div");
      builder.AddAttribute(1, "style", _columns.Style);
      // A null concatenates as nothing, leaving a trailing space when not stale.
      builder.AddAttribute(2, "class", "partition-table " + (Stale ? "partition-table-stale" : null));
      builder.AddAttribute(3, "role", "grid");
      builder.AddAttribute(4, "tabindex", "0");
      builder.AddAttribute(5, "aria-label", Label);
      builder.AddAttribute(6, "aria-multiselectable", "true");
      // One more than the partitions, counting the header row.
      builder.AddAttribute(7, "aria-rowcount", Partitions.Count + 1);
      // Null while the cursor row is unselected, which drops the attribute.
      builder.AddAttribute(8, "aria-activedescendant", ActiveRow);
      builder.AddAttribute(9, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, PressAsync));
      // The browser menu is suppressed so the rows' own oncontextmenu can open this table's menu.
      builder.AddEventPreventDefaultAttribute(10, "oncontextmenu", true);
      // Elements built here in code still need the scoped stylesheet's attribute to be matched by
      // it.
      builder.AddAttribute(11, Scope);
      builder.AddElementReferenceCapture(12, reference => _table = reference);

      builder.OpenComponent<TableRow>(13);
      builder.AddComponentParameter(14, "Header", true);
      builder.AddAttribute(15, "ChildContent", (RenderFragment)HeaderCells);
      builder.CloseComponent();

      foreach (var partition in Partitions)
      {
         var number = partition.Number;
         var selected = _selected.Contains(number);

         builder.OpenComponent<TableRow>(16);
         builder.AddComponentParameter(17, "Selected", selected);
         builder.AddComponentParameter(18, "id", RowId(number));
         builder.AddComponentParameter(19, "aria-selected", selected ? "true" : "false");
         builder.AddComponentParameter(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, pressed => PressRowAsync(number, pressed)));
         builder.AddComponentParameter(21, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, pressed => AskMenuAsync(number, pressed)));
         builder.AddAttribute(22, "ChildContent", (RenderFragment)(cells => Cells(cells, partition)));
         // Keyed by partition number so a row keeps its component and state when the owner
         // reorders or refreshes the list.
         builder.SetKey(number);
         builder.CloseComponent();
      }

      builder.CloseElement();
   }

   void HeaderCells(RenderTreeBuilder builder)
   {
      foreach (var (column, heading, numeric) in Headings)
      {
         var title = Text[heading].Value;

         builder.OpenComponent<TableCell>(0);
         if (numeric) builder.AddComponentParameter(1, "Class", "partition-table-number");
         builder.AddComponentParameter(2, "role", "columnheader");
         builder.AddComponentParameter(3, "Width", _columns.WidthOf(column));
         builder.AddComponentParameter(4, "Column", title);
         builder.AddComponentParameter(5, "OnResize", EventCallback.Factory.Create<int>(this, width => ResizeAsync(column, width)));
         builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(0, title)));
         builder.CloseComponent();
      }
   }

   void Cells(RenderTreeBuilder builder, PartitionView partition)
   {
      // Formatted with the current culture to match the other numeric cells.
      var number = partition.Number.ToString(CultureInfo.CurrentCulture);

      if (partition.IsUnderReplicated)
         Cell(builder, "partition-table-number partition-table-flagged", UnderReplicated(partition), Cued(Symbol("status/warning"), number));
      else
         Cell(builder, "partition-table-number", null, Plain(number));

      if (partition.Leader is int leader)
      {
         var shown = leader.ToString(CultureInfo.CurrentCulture);

         // With no replicas there is no preferred leader to name, and PreferredIs would index an
         // empty list.
         if (partition.IsLeaderPreferred || partition.Replicas.Count == 0)
            Cell(builder, "partition-table-number", null, Plain(shown));
         else
            Cell(builder, "partition-table-number partition-table-flagged partition-table-not-preferred", PreferredIs(partition), Cued(NotPreferred, shown));
      }
      else
      {
         var missing = Text["PartitionTable_NoLeader"].Value;
         Cell(builder, "partition-table-number partition-table-flagged partition-table-leaderless", missing, Cued(Symbol("status/error"), missing));
      }

      if (partition.Reassignment is { } reassignment)
         Cell(builder, "partition-table-flagged partition-table-reassigning", Moving(reassignment), Cued(Loading, Brokers(partition.Replicas)));
      else
         Cell(builder, null, Brokers(partition.Replicas), Plain(Brokers(partition.Replicas)));

      Cell(builder, null, Brokers(partition.InSync), Plain(Brokers(partition.InSync)));
      Cell(builder, "partition-table-number", null, Plain(partition.StartOffset.ToString("N0", CultureInfo.CurrentCulture)));
      Cell(builder, "partition-table-number", null, Plain(partition.EndOffset.ToString("N0", CultureInfo.CurrentCulture)));
      Cell(builder, "partition-table-number", null, Plain(partition.Messages.ToString("N0", CultureInfo.CurrentCulture)));

      if (partition.SizeShown is { } size)
         Cell(builder, "partition-table-number partition-table-size", EachReplica(partition), Plain(size));
      else
         Cell(builder, "partition-table-number partition-table-size partition-table-size-missing", SizeMissing, Plain("—"));
   }

   static void Cell(RenderTreeBuilder builder, string? @class, string? title, RenderFragment content)
   {
      builder.OpenComponent<TableCell>(0);
      if (@class is not null) builder.AddComponentParameter(1, "Class", @class);
      builder.AddComponentParameter(2, "role", "gridcell");
      if (title is not null) builder.AddComponentParameter(3, "title", title);
      builder.AddAttribute(4, "ChildContent", content);
      builder.CloseComponent();
   }

   static RenderFragment Plain(string text) => builder => builder.AddContent(0, text);

   /// <summary>A cue followed by the cell's text, so the flag never stands for the value.</summary>
   static RenderFragment Cued(RenderFragment cue, string text) => builder =>
   {
      builder.AddContent(0, cue);
      builder.AddMarkupContent(1, " ");
      builder.OpenElement(2, "span");
      // The span gets the scope attribute too, for the same reason.
      builder.AddAttribute(3, Scope);
      builder.AddContent(4, text);
      builder.CloseElement();
   };

   static RenderFragment Symbol(string name) => builder =>
   {
      builder.OpenComponent<Icon>(0);
      builder.AddComponentParameter(1, "Name", name);
      builder.CloseComponent();
   };

   static void Loading(RenderTreeBuilder builder)
   {
      builder.OpenComponent<Loader>(0);
      builder.CloseComponent();
   }

   void NotPreferred(RenderTreeBuilder builder)
   {
      builder.OpenComponent<Hint>(0);
      builder.AddAttribute(1, "ChildContent", (RenderFragment)(hint => hint.AddContent(0, Text["PartitionTable_NotPreferred"].Value)));
      builder.CloseComponent();
   }

   static string Brokers(IReadOnlyList<int> brokers)
      => string.Join(", ", brokers.Select(broker => broker.ToString(CultureInfo.CurrentCulture)));

   string Moving(ReassignmentView reassignment)
      => Text["PartitionTable_Reassigning", Listed(reassignment.Adding), Listed(reassignment.Removing)].Value;

   string Listed(IReadOnlyList<int> brokers)
      => brokers.Count == 0 ? Text["PartitionTable_NoBroker"].Value : Brokers(brokers);

   /// <summary>How many replicas are in sync out of how many there are.</summary>
   string UnderReplicated(PartitionView partition)
      => Text["PartitionTable_UnderReplicated", partition.InSync.Count, partition.Replicas.Count].Value;

   /// <summary>Names the preferred leader, which is the first replica.</summary>
   string PreferredIs(PartitionView partition)
      => Text["PartitionTable_PreferredIs", partition.Replicas[0].ToString(CultureInfo.CurrentCulture)].Value;

   string SizeMissing
      => SizeUnavailable switch
      {
         null => Text["PartitionTable_SizeUnknown"].Value,
         { Reason: SizeUnavailableReason.Unsupported } => Text["PartitionTable_SizeUnsupported"].Value,
         { Reason: SizeUnavailableReason.Denied } denied => Text["PartitionTable_SizeDenied", denied.Detail].Value,
         { Reason: SizeUnavailableReason.Kerberos } => Text["PartitionTable_SizeKerberos"].Value,
         var failed => Text["PartitionTable_SizeFailed", failed.Detail].Value,
      };

   /// <summary>Each replica's size, one per line, with the offset lag of followers and future replicas.</summary>
   string EachReplica(PartitionView partition)
      => string.Join(Environment.NewLine, partition.ReplicaSizes.Select(replica =>
         replica is { IsFuture: true }
            ? Text["PartitionTable_ReplicaFuture", Broker(replica.Broker), replica.SizeShown, Lag(replica.OffsetLag)].Value
            : replica.Broker == partition.Leader
               ? Text["PartitionTable_ReplicaLeader", Broker(replica.Broker), replica.SizeShown].Value
               : Text["PartitionTable_ReplicaFollower", Broker(replica.Broker), replica.SizeShown, Lag(replica.OffsetLag)].Value));

   static string Broker(int broker) => broker.ToString(CultureInfo.CurrentCulture);

   static string Lag(long lag) => lag.ToString("N0", CultureInfo.CurrentCulture);

   /// <summary>Every table in the view may hold a partition with this number.</summary>
   string RowId(int number) => string.Create(CultureInfo.InvariantCulture, $"{_id}-{number}");

   Task PressRowAsync(int number, MouseEventArgs pressed)
      => pressed.ShiftKey && _anchor is int anchor ? SelectAsync(Between(anchor, number), number, anchor) : SelectAsync([number], number, number);

   /// <summary>
   ///   The menu acts on what is already selected, so summoning it first selects the row
   ///   unless the press landed inside the existing selection — selecting as well happens
   ///   before the menu opens, so its records arrive already chosen.
   /// </summary>
   async Task AskMenuAsync(int number, MouseEventArgs pressed)
   {
      // A press inside the selection keeps it, so a multi-row selection can be acted on as a
      // whole.
      if (!_selected.Contains(number)) await SelectAsync([number], number, number);

      await OnMenu.InvokeAsync(new PartitionMenuRequest
      {
         Partitions = _selected.ToArray(),
         Origin = PopupOrigin.At(pressed.ClientX, pressed.ClientY),
      });
   }

   /// <summary>
   ///   Drives the selection from the keyboard — arrows move, <c>Shift</c> extends a range,
   ///   and <c>Shift+F10</c> or the menu key asks for the menu.
   /// </summary>
   Task PressAsync(KeyboardEventArgs pressed)
   {
      // The menu is offered only while a cursor exists and something is selected, since it acts on
      // the selection and opens beside the cursor's row.
      if (((pressed.Key == "F10" && pressed.ShiftKey) || pressed.Key == "ContextMenu")
         && _cursor is int at && _selected.Count > 0)
         return OnMenu.InvokeAsync(new PartitionMenuRequest
         {
            Partitions = _selected.ToArray(),

            // A key has no pointer position, so the menu opens beside the cursor's row.
            Origin = PopupOrigin.Beside(RowId(at)),
         });

      // Any other key is left alone, and an empty table has no row to move to.
      if (Partitions.Count == 0 || pressed.Key is not ("ArrowDown" or "ArrowUp")) return Task.CompletedTask;

      var current = -1;
      for (var index = 0; index < Partitions.Count; index++)
         if (Partitions[index].Number == _cursor) current = index;

      // With no cursor row still listed, the first press lands on the first row whatever the
      // direction; otherwise the move is clamped, so ArrowUp on the first row stays there and
      // ArrowDown on the last stays there.
      var moved = current < 0 ? 0 : Math.Clamp(current + (pressed.Key == "ArrowDown" ? 1 : -1), 0, Partitions.Count - 1);
      var destination = Partitions[moved].Number;
      // Set before selecting so the render that follows scrolls the new row into view in
      // OnAfterRenderAsync.
      _reveal = true;

      // As with clicks, Shift extends from the fixed anchor and a plain move starts a new one.
      return pressed.ShiftKey && _anchor is int anchor
         ? SelectAsync(Between(anchor, destination), destination, anchor)
         : SelectAsync([destination], destination, destination);
   }

   /// <summary>Every partition between two of them, in whatever order the owner listed them.</summary>
   IEnumerable<int> Between(int from, int to)
   {
      var numbers = Partitions.Select(partition => partition.Number).ToList();
      var first = numbers.IndexOf(from);
      var second = numbers.IndexOf(to);

      // An anchor no longer listed selects only the target; the target is always listed, since
      // callers take it from Partitions or a clicked row. For anchor at index 5 and target at
      // index 2 this takes indexes 2 through 5, so list order, not number order, decides the
      // range.
      return first < 0 ? [to] : numbers.Skip(Math.Min(first, second)).Take(Math.Abs(second - first) + 1);
   }

   Task SelectAsync(IEnumerable<int> numbers, int cursor, int anchor)
   {
      // A sorted set drops duplicates and reports the selection in ascending number order,
      // whatever order the range came in.
      var selected = new SortedSet<int>();
      foreach (var number in numbers) selected.Add(number);

      _selected = selected;
      _cursor = cursor;
      _anchor = anchor;

      // The owner receives a copy, so later changes here do not alter what it holds.
      return SelectedChanged.InvokeAsync(_selected.ToArray());
   }

   /// <summary>
   /// The owner gets the new width to store; this table shows it only once it comes back through
   /// Widths.
   /// </summary>
   Task ResizeAsync(string column, int width) => OnResizeColumn.InvokeAsync(_columns.Resized(column, width));
}
