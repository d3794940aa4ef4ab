/*
 * Renders a consumer group's per-partition lag as an ARIA table with resizable columns: a header
 * row, then one keyed row per partition. Column widths arrive through Widths and go to a
 * TableColumns instance on every parameter set. That instance then supplies both the container
 * style and each header cell's width. A resize from a header cell is turned into a ColumnWidth by
 * the same instance and passed up through OnResizeColumn, so the parent owns the stored widths.
 * Optional values render a localized placeholder in a region separate from the real value's
 * region.
 */
namespace BriroTor.Ui.Components.Groups;

using BriroTor.Contracts.Groups;
using BriroTor.Ui.Primitives.Tables;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System.Globalization;

/// <summary>
///   A consumer group's lag, one row per partition, read under an
///   <c>aria-label</c>. Columns can be resized. A missing committed offset,
///   lag or member shows a placeholder, partitions that are behind get their
///   own class, and a stale reading marks the whole table.
/// </summary>
public sealed class LagTable : ComponentBase
{
    public const string Name = "lag";
    const string NumberClass = "lag-table-number";
    const string NoneClass = "lag-table-none";

    /// <summary>
    /// Default widths per column key; the lag column reuses Name as its key, and its header cell
    /// passes that same key.
    /// </summary>
    readonly TableColumns _columns = new(Name, [
        ("topic", 220),
        ("partition", 80),
        ("committed", 140),
        ("endOffset", 120),
        (Name, 100),
        ("member", 160)]);

    [Parameter, EditorRequired] public required IReadOnlyList<PartitionLagView> Partitions { get; set; }
    [Parameter, EditorRequired] public required string Label { get; set; }
    [Parameter] public bool Stale { get; set; }
    [Parameter] public IReadOnlyDictionary<string, int>? Widths { get; set; }
    [Parameter] public EventCallback<ColumnWidth> OnResizeColumn { get; set; }

    [Inject] IStringLocalizer<LagTable> Text { get; set; } = null!;

    protected override void OnParametersSet() => _columns.Take(Widths);
    Task ResizeAsync(string column, int width) => OnResizeColumn.InvokeAsync(_columns.Resized(column, width));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", _columns.Style);
        builder.AddAttribute(2, "class", "lag-table " + (Stale ? "lag-table-stale" : null));
        builder.AddAttribute(3, "role", "table");
        builder.AddAttribute(4, "tabindex", "0");
        builder.AddAttribute(5, "aria-label", Label);
        // Counts the header row as well, so three partitions give 4.
        builder.AddAttribute(6, "aria-rowcount", Partitions.Count + 1);

        builder.OpenComponent<TableRow>(7);
        builder.AddComponentParameter(8, "Header", true);
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(header =>
        {
            AddHeaderCell(header, 0, "topic", "LagTable_Topic", null);
            AddHeaderCell(header, 1, "partition", "LagTable_Partition", NumberClass);
            AddHeaderCell(header, 2, "committed", "LagTable_Committed", NumberClass);
            AddHeaderCell(header, 3, "endOffset", "LagTable_EndOffset", NumberClass);
            AddHeaderCell(header, 4, Name, "LagTable_Lag", NumberClass);
            AddHeaderCell(header, 5, "member", "LagTable_Member", null);
        }));
        builder.CloseComponent();

        foreach (var partition in Partitions)
        {
            builder.OpenComponent<TableRow>(10);
            // Keying on the topic and partition pair lets the diff match rows by identity when the
            // list changes order; each pair must appear at most once, since Blazor rejects
            // duplicate keys among siblings.
            builder.SetKey((partition.Topic, partition.Partition));
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(row => AddRow(row, partition)));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    void AddHeaderCell(RenderTreeBuilder builder, int region, string column, string key, string? cssClass)
    {
        string title = Text[key];

        // Each call opens its own region, so the cell's sequence numbers can restart at 0 without
        // colliding with the other header cells.
        builder.OpenRegion(region);
        builder.OpenComponent<TableCell>(0);
        if (cssClass is not null)
            builder.AddComponentParameter(1, "Class", cssClass);
        builder.AddComponentParameter(2, "role", "columnheader");
        builder.AddComponentParameter(3, "Width", _columns.WidthOf(column));
        builder.AddComponentParameter(4, "Column", title);
        // The lambda captures this cell's column name, so a drag on any header reports which
        // column changed.
        builder.AddComponentParameter(5, "OnResize", EventCallback.Factory.Create<int>(this, width => ResizeAsync(column, width)));
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(content => content.AddContent(0, title)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    void AddRow(RenderTreeBuilder row, PartitionLagView partition)
    {
        var culture = CultureInfo.CurrentCulture;

        AddCell(row, 0, null, partition.Topic, partition.Topic);
        AddCell(row, 1, NumberClass, partition.Partition.ToString(culture));

        // The value and placeholder branches use different regions, so switching between them
        // replaces the cell instead of patching it in place.
        if (partition.Committed is long committed)
            AddCell(row, 2, NumberClass, committed.ToString("N0", culture));
        else
            AddCell(row, 3, NumberClass + " " + NoneClass, Text["LagTable_None"]);

        AddCell(row, 4, NumberClass, partition.EndOffset.ToString("N0", culture));

        // Only a positive lag is marked as behind: 0 keeps the plain number class, while 5 adds
        // lag-table-behind. N0 groups digits and drops decimals, so 1234567 reads 1,234,567 under
        // an en-US culture.
        if (partition.Lag is long lag)
            AddCell(row, 5, lag > 0L ? NumberClass + " lag-table-behind" : NumberClass, lag.ToString("N0", culture));
        else
            AddCell(row, 6, NumberClass + " " + NoneClass, Text["LagTable_None"]);

        if (partition.ClientId is string clientId)
        {
            // The localized format receives the client id and the host; a null host is passed as
            // an empty string.
            string member = Text["LagTable_MemberValue", clientId, partition.Host ?? string.Empty].Value;
            AddCell(row, 7, null, member, member);
        }
        else
        {
            AddCell(row, 8, NoneClass, Text["LagTable_None"]);
        }
    }

    static void AddCell(RenderTreeBuilder builder, int region, string? cssClass, string text, string? title = null)
    {
        builder.OpenRegion(region);
        builder.OpenComponent<TableCell>(0);
        if (cssClass is not null)
            builder.AddComponentParameter(1, "Class", cssClass);
        builder.AddComponentParameter(2, "role", "cell");
        if (title is not null)
            builder.AddComponentParameter(3, "title", title);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
