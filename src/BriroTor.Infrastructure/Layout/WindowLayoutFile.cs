/*
 * Keeps every connection's window layout in one JSON file in the app data folder. Each public
 * method takes the single-slot semaphore, reads the whole file, and then either returns part of it
 * or writes back a changed copy, so two read-modify-write sequences on one instance never
 * interleave. A missing or unreadable file reads as the empty layouts. Writes go to a temporary
 * file that is then moved over the real one. LayoutsOf, LayoutOf and DockedOrFloatingOf turn
 * records into domain values and throw JsonException on any malformed entry, which makes the whole
 * file unreadable; RecordOf converts the other way for writing.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using BriroTor.Application.Layout;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Layout;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Extensions.Logging;

namespace BriroTor.Infrastructure.Layout;

/// <summary>Each connection's viewport and layout, in <c>layout.json</c>: a default and one per connection. Read with <see cref="JsonSerializerDefaults.Web"/>'s defaults (camelCase, string-named sides); a file this fails to read behaves as the one never written, so the connection to use never fails for a damaged file.</summary>
public sealed partial class WindowLayoutFile : IWindowLayoutRepository
{
    /// <summary>The file inside the folder.</summary>
    public const string FileName = "layout.json";

    /// <summary>
    /// RespectNullableAnnotations makes a null in a non-nullable property fail to deserialize. The
    /// side converter refuses numbers, so a side stored as 2 instead of a name also fails, and the
    /// file falls back to the defaults. WhenWritingNull leaves out the Columns and Dialogs that
    /// RecordOf sets to null.
    /// </summary>
    private static readonly JsonSerializerOptions Format = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true,
        RespectNullableAnnotations = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter<ToolWindowSide>(JsonNamingPolicy.CamelCase, allowIntegerValues: false) },
    };

    private readonly IAppDataFolder _folder;
    private readonly ILogger<WindowLayoutFile> _log;
    /// <summary>
    /// A semaphore instead of a lock, because the turn is held across awaits; it is per instance,
    /// so it orders only callers that share this object.
    /// </summary>
    private readonly SemaphoreSlim _turn = new(1, 1);

    public WindowLayoutFile(IAppDataFolder folder, ILogger<WindowLayoutFile> log)
    {
        ArgumentNullException.ThrowIfNull(folder);
        ArgumentNullException.ThrowIfNull(log);
        _folder = folder;
        _log = log;
    }

    /// <summary>
    /// Built from the folder's path on each use rather than captured once.
    /// </summary>
    private string ThePath => Path.Combine(_folder.Path, FileName);

    public async Task<WindowLayout> GetAsync(ConnectionId id, CancellationToken cancellationToken)
    {
        await _turn.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // The file is read again on every call, and nothing is cached between calls.
            return (await ReadAsync(cancellationToken).ConfigureAwait(false)).For(id);
        }
        finally
        {
            _turn.Release();
        }
    }

    public async Task SaveAsync(ConnectionId id, WindowLayout layout, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(layout);

        await _turn.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Reading and writing under the same turn keeps two saves for different connections
            // from each writing back a copy that lacks the other's entry.
            var stored = await ReadAsync(cancellationToken).ConfigureAwait(false);
            await WriteAsync(stored.Saved(id, layout), cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _turn.Release();
        }
    }

    public async Task RemoveAsync(ConnectionId id, CancellationToken cancellationToken)
    {
        await _turn.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var stored = await ReadAsync(cancellationToken).ConfigureAwait(false);
            var trimmed = stored.Without(id);
            // A trimmed result that is the same object as the stored one counts as nothing
            // removed, and the file is not rewritten.
            if (ReferenceEquals(trimmed, stored))
            {
                return;
            }

            await WriteAsync(trimmed, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _turn.Release();
        }
    }

    public async Task<DialogSize> GetDialogSizeAsync(string key, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(key);

        await _turn.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return (await ReadAsync(cancellationToken).ConfigureAwait(false)).DialogSizeOf(key);
        }
        finally
        {
            _turn.Release();
        }
    }

    public async Task SaveDialogSizeAsync(string key, DialogSize size, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        ArgumentNullException.ThrowIfNull(size);

        await _turn.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var stored = await ReadAsync(cancellationToken).ConfigureAwait(false);
            await WriteAsync(stored.WithDialogSize(key, size), cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _turn.Release();
        }
    }

    private async Task WriteAsync(WindowLayouts layouts, CancellationToken cancellationToken)
    {
        // Connection keys are stored as their bare Guid values.
        var record = new LayoutsRecord
        {
            Default = RecordOf(layouts.Default),
            Connections = layouts.Connections.ToDictionary(each => each.Key.Value, each => RecordOf(each.Value)),
        };

        // Through a temporary file, so a failed write never leaves a half-written file behind.
        Directory.CreateDirectory(_folder.Path);
        // FileMode.Create truncates any temporary file left by an earlier write that failed.
        var temporary = ThePath + ".tmp";
        await using (var stream = new FileStream(
            temporary, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
        {
            await JsonSerializer.SerializeAsync(stream, record, Format, cancellationToken).ConfigureAwait(false);
        }

        // This runs only once serialization has finished, so when serializing or flushing throws,
        // the previous file stays as it was.
        File.Move(temporary, ThePath, overwrite: true);
    }

    private async Task<WindowLayouts> ReadAsync(CancellationToken cancellationToken)
    {
        // A missing file is the normal first run and is not logged, unlike a damaged one.
        if (!File.Exists(ThePath))
        {
            return WindowLayouts.None;
        }

        try
        {
            var json = await File.ReadAllTextAsync(ThePath, cancellationToken).ConfigureAwait(false);
            // A file holding the JSON literal null deserializes to null; throwing here sends it to
            // the same fallback as any other unreadable content.
            return LayoutsOf(
                JsonSerializer.Deserialize<LayoutsRecord>(json, Format) ?? throw new JsonException("The file holds null."));
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException or ArgumentException)
        {
            // Only these four exception types fall back to the defaults; any other exception,
            // cancellation included, reaches the caller.
            Unreadable(_log, ThePath);
            return WindowLayouts.None;
        }
    }

    /// <summary>The layouts of a document: the default with each connection's, or — for a document holding only the explorer's width — that width alone; anything else is foreign.</summary>
    private static WindowLayouts LayoutsOf(LayoutsRecord record)
    {
        // The current shape: a default layout plus an optional map of connections, where a
        // connection mapped to null rejects the file.
        if (record?.Default is { } layout)
        {
            return WindowLayouts.Of(
                LayoutOf(layout),
                (record.Connections ?? new Dictionary<Guid, LayoutRecord>()).ToDictionary(
                    each => new ConnectionId(each.Key),
                    each => LayoutOf(each.Value ?? throw new JsonException("A connection has no layout."))));
        }

        // The older shape holds a width and nothing else, e.g. {"clusterExplorerWidth": 240}
        // becomes a default of width 240 with no connections. A document with connections but no
        // default matches neither branch.
        if (record is { Connections: null, ClusterExplorerWidth: { } width })
        {
            return WindowLayouts.Of(WindowLayout.Of(width), new Dictionary<ConnectionId, WindowLayout>());
        }

        throw new JsonException("The file holds no default layout.");
    }

    private static WindowLayout LayoutOf(LayoutRecord record)
    {
        // An unnamed side docks the explorer where it always was, so a file holding none reads the same as one written before the windows could move.
        var layout = DockedOrFloatingOf(record)
            .WithEditorSplit(record.EditorSplit ?? WindowLayout.DefaultEditorSplit)
            .WithInternalTopicsShown(record.ShowInternalTopics ?? true);
        foreach (var (table, columns) in record.Columns ?? new Dictionary<string, IReadOnlyDictionary<string, int>>())
        {
            // One blank table or column name rejects the whole file, not just that entry.
            foreach (var (column, width) in columns ?? throw new JsonException("A table of the columns holds no widths."))
            {
                layout = !string.IsNullOrWhiteSpace(table) && !string.IsNullOrWhiteSpace(column)
                    ? layout.WithColumnWidth(table, column, width)
                    : throw new JsonException("A width of a column names no table or no column.");
            }
        }

        foreach (var (dialog, size) in record.Dialogs ?? new Dictionary<string, SizeRecord>())
        {
            // A dialog with a blank name or a null size likewise rejects the file.
            layout = !string.IsNullOrWhiteSpace(dialog) && size is not null
                ? layout.WithDialogSize(dialog, DialogSize.Of(size.Width, size.Height))
                : throw new JsonException("A size of a dialog names no dialog or holds no size.");
        }

        return layout;
    }

    private static WindowLayout DockedOrFloatingOf(LayoutRecord record)
    {
        var explorer = record.ClusterExplorerWidth;
        // A missing height takes the domain default, and a missing side takes the enum's default
        // value.
        var height = record.ClusterExplorerHeight ?? WindowLayout.DefaultExplorerHeight;
        var side = record.ExplorerSide ?? default;
        var floating = record.Floating is { } bounds
            ? FloatingBounds.At(bounds.X, bounds.Y, bounds.Width, bounds.Height)
            : null;
        // A DockSide of Floating is rejected, whatever side the explorer has.
        if (record.DockSide == ToolWindowSide.Floating)
        {
            throw new JsonException("The tool window docks on no side.");
        }

        // A docked explorer keeps any floating bounds it has on file. A floating one must have
        // bounds, and a missing DockSide then takes the enum default.
        return side != ToolWindowSide.Floating
            ? WindowLayout.Of(explorer, height, side, floating)
            : WindowLayout.FloatingAt(explorer, height, record.DockSide ?? default, floating ?? throw new JsonException("The tool window floats nowhere."));
    }

    /// <summary>
    /// Empty column and dialog maps are written as null and then left out of the file. Reads treat
    /// a missing map as empty, so saving and reading back yields the same layout.
    /// </summary>
    private static LayoutRecord RecordOf(WindowLayout layout) => new()
    {
        ClusterExplorerWidth = layout.ClusterExplorerWidth,
        ClusterExplorerHeight = layout.ClusterExplorerHeight,
        ExplorerSide = layout.ExplorerSide,
        DockSide = layout.DockSide,
        Floating = layout.Floating is { } bounds
            ? new BoundsRecord { X = bounds.X, Y = bounds.Y, Width = bounds.Width, Height = bounds.Height }
            : null,
        EditorSplit = layout.EditorSplit,
        ShowInternalTopics = layout.ShowInternalTopics,
        Columns = layout.Columns.Count > 0
            ? layout.Columns.ToDictionary(table => table.Key, table => table.Value, StringComparer.Ordinal)
            : null,
        Dialogs = layout.Dialogs.Count > 0
            ? layout.Dialogs.ToDictionary(
                dialog => dialog.Key,
                dialog => new SizeRecord { Width = dialog.Value.Width, Height = dialog.Value.Height },
                StringComparer.Ordinal)
            : null,
    };

    /// <summary>
    /// Source-generated warning, logged once per failed read; it carries the path and nothing from
    /// the file's contents.
    /// </summary>
    [LoggerMessage(
        EventId = 1,
        Level = LogLevel.Warning,
        Message = "The layouts of the windows at {Path} could not be read; the default layout is used until the next save.")]
    private static partial void Unreadable(ILogger log, string path);
}
