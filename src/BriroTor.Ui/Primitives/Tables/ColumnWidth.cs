namespace BriroTor.Ui.Primitives.Tables;

/// <summary>
/// Column width preference per <c>(table, column)</c>.
/// </summary>
public sealed record ColumnWidth
{
    public required string Table { get; init; }

    public required string Column { get; init; }

    /// <summary>
    /// Width is part of record equality, so differing widths compare unequal.
    /// </summary>
    public required int Width { get; init; }
}
