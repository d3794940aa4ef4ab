using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui.Primitives.Tables;

/// <summary>
/// One row of a table, holding the grid's cells. <c>Header</c> marks the
/// header row; <c>Selected</c> marks the current row.
/// </summary>
public sealed class TableRow : ComponentBase
{
    [Parameter]
    public bool Header { get; set; }

    [Parameter]
    public bool Selected { get; set; }

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Carries role row so the cells inside are read as one row of the grid.
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        // Null parts render as empty, leaving extra spaces in the class list but no stray words.
        builder.AddAttribute(2, "class", $"table-row {(Header ? "table-header" : null)} {(Selected ? "table-row-selected" : null)} {Class}");
        builder.AddAttribute(3, "role", "row");
        builder.AddContent(4, ChildContent);
        builder.CloseElement();
    }
}
