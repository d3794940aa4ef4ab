using BriroTor.Domain.Connections;

namespace BriroTor.Domain.Layout;

// The layouts the window restores, gathered into one value so the window
// topology loads as the domain concept it is rather than a bundle of
// primitive reads. The defaults apply only to views with nothing saved below
// them; per-connection layouts travel as a connection is switched.
public sealed class WindowLayouts
{
    private readonly Dictionary<ConnectionId, WindowLayout> _connections;

    private WindowLayouts(
        WindowLayout @default,
        Dictionary<ConnectionId, WindowLayout> connections)
    {
        Default = @default;
        _connections = connections;
    }

    /// <summary>
    /// This starts with no per-connection layouts, so For returns WindowLayout.Default for every
    /// id.
    /// </summary>
    public static WindowLayouts None { get; } =
        new(WindowLayout.Default, new Dictionary<ConnectionId, WindowLayout>());

    public WindowLayout Default { get; }

    public IReadOnlyDictionary<ConnectionId, WindowLayout> Connections => _connections;

    public static WindowLayouts Of(
        WindowLayout @default,
        IReadOnlyDictionary<ConnectionId, WindowLayout> connections)
    {
        ArgumentNullException.ThrowIfNull(@default);
        ArgumentNullException.ThrowIfNull(connections);

        // The copy keeps later changes to the caller's dictionary from reaching this instance.
        // Nulls are checked on the copy, so the value examined is the one that gets stored.
        var copy = new Dictionary<ConnectionId, WindowLayout>(connections);
        if (copy.Values.Any(layout => layout is null))
            throw new ArgumentNullException(nameof(connections), "A connection has no layout.");

        return new WindowLayouts(@default, copy);
    }

    // The layout a connection's window reopens with: its own if it has one,
    // else the shared default.
    public WindowLayout For(ConnectionId id) =>
        _connections.GetValueOrDefault(id, Default);

    // The size remembered for a dialog, as last used on any connection.
    public DialogSize? DialogSizeOf(string key) => Default.DialogSizeOf(key);

    // The same layouts with a dialog size remembered, whichever connection's
    // window the dialog was opened from.
    public WindowLayouts WithDialogSize(string key, DialogSize size) =>
        new(Default.WithDialogSize(key, size), _connections);

    // The same layouts with one connection's layout recorded. The shared
    // default takes the saved layout, keeping the dialog sizes already shared
    // across connections and resetting the internal topics filter to its
    // default.
    public WindowLayouts Saved(ConnectionId id, WindowLayout layout)
    {
        ArgumentNullException.ThrowIfNull(layout);

        // Each save yields a new WindowLayouts and leaves this one unchanged. The connection keeps
        // the layout exactly as saved, while the default takes it with this instance's dialog
        // sizes, so saving never drops a size remembered from another connection.
        return new WindowLayouts(
            layout
                .WithDialogs(Default.Dialogs)
                .WithInternalTopicsShown(WindowLayout.Default.ShowInternalTopics),
            new Dictionary<ConnectionId, WindowLayout>(_connections) { [id] = layout });
    }

    // The same layouts without a connection's own layout, so its window
    // reopens with the shared default instead of growing the file forever.
    public WindowLayouts Without(ConnectionId id)
    {
        // An absent id returns the same instance rather than a copy, so a remove that changes
        // nothing costs no allocation.
        if (!_connections.ContainsKey(id))
            return this;

        // The dictionary is copied before removal because WithDialogSize shares _connections
        // between instances, and removing in place would change those too.
        var copy = new Dictionary<ConnectionId, WindowLayout>(_connections);
        copy.Remove(id);
        return new WindowLayouts(Default, copy);
    }
}
