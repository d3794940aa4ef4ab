namespace BriroTor.Ui.Primitives.Tables;

/// <summary>
/// The current column widths of one table: each column's minimum,
/// replaced by a given or dragged width. The last column takes no width
/// of its own: it fills the rest as an <c>fr</c> track, never below its
/// minimum.
/// </summary>
public sealed class TableColumns
{
    /// <summary>
    /// Order matters: the last entry is the filling column, and keys are compared ordinally.
    /// </summary>
    private readonly (string Key, int Minimum)[] _columns;

    // The collection last handed to Take, to tell a new one from the same.
    private IReadOnlyDictionary<string, int>? _given;
    private Dictionary<string, int> _widths = new(StringComparer.Ordinal);

    public TableColumns(string table, params (string Key, int Minimum)[] columns)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(table);
        ArgumentNullException.ThrowIfNull(columns);
        if (columns.Length == 0)
        {
            // With no columns there would be no last column to fill the rest.
            throw new ArgumentException("A table has at least one column.", nameof(columns));
        }

        Table = table;
        _columns = columns;
    }

    public string Table { get; }

    /// <summary>
    /// The column widths, for the grid's markup. Their sum is given as
    /// --table-width, the last column counted at its minimum.
    /// </summary>
    public string Style
    {
        get
        {
            var style = new System.Text.StringBuilder("--table-columns:");
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            var width = 0;
            for (var n = 0; n < _columns.Length; n++)
            {
                var (key, minimum) = _columns[n];

                // The last has no set width.
                var set = n == _columns.Length - 1 ? minimum : WidthOf(key) ?? minimum;
                width += set;

                // The last fills the rest, never below its minimum.
                if (n == _columns.Length - 1)
                {
                    // Example: widths 120 and 80 with a last minimum of 60 give "--table-columns:
                    // 120px 80px minmax(60px, 1fr); --table-width: 260px".
                    style.Append(culture, $" minmax({set}px, 1fr)");
                }
                else
                {
                    style.Append(culture, $" {set}px");
                }
            }

            return style.Append(culture, $"; --table-width: {width}px").ToString();
        }
    }

    /// <summary>
    /// Takes the given widths. Handed the very same collection again, it
    /// keeps what a drag has applied since; a different collection, or
    /// <c>null</c>, replaces all widths.
    /// </summary>
    public void Take(IReadOnlyDictionary<string, int>? given)
    {
        // Reference equality, not content: an owner that rebuilds an equal dictionary still resets
        // drags it has not saved back.
        if (ReferenceEquals(given, _given))
        {
            return;
        }

        _given = given;
        // The given widths are copied, so later drags never write into the owner's collection.
        _widths = given is null
            ? new Dictionary<string, int>(StringComparer.Ordinal)
            : new Dictionary<string, int>(given, StringComparer.Ordinal);
    }

    /// <summary>
    /// The width of <paramref name="key"/>: a dragged or given width, else
    /// the column's minimum. <c>null</c> for the last column and for a
    /// key the table does not have.
    /// </summary>
    public int? WidthOf(string key)
    {
        var index = Array.FindIndex(_columns, column => column.Key == key);
        // The last column and unknown keys give null, so a header cell for them renders as a
        // plain, non-resizable cell.
        return index < 0 || index == _columns.Length - 1
            ? null
            : _widths.TryGetValue(key, out var width)
                ? width
                : _columns[index].Minimum;
    }

    /// <summary>
    /// Applies a new width to <paramref name="key"/> and returns it for
    /// the owner to keep.
    /// </summary>
    public ColumnWidth Resized(string key, int width)
    {
        // No check against the table's keys or minimum: the caller passes a width already clamped
        // by the cell.
        _widths[key] = width;
        return new ColumnWidth { Table = Table, Column = key, Width = width };
    }
}
