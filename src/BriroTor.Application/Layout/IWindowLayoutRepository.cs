using BriroTor.Domain.Connections;
using BriroTor.Domain.Layout;

namespace BriroTor.Application.Layout;

/// <summary>Where each cluster's own window was left — its place and size, its maximised state — kept beside the
/// connections' settings, one window per cluster. A layout that was never saved is the default, so losing the file
/// costs the windows their places and nothing else.</summary>
public interface IWindowLayoutRepository
{
    /// <summary>
    /// Never null: a cluster whose layout was never saved gets the default layout rather than an
    /// error.
    /// </summary>
    Task<WindowLayout> GetAsync(ConnectionId id, CancellationToken cancellationToken);

    /// <summary>Keeps the layout beneath the cluster's id, overwriting what it replaces.</summary>
    Task SaveAsync(ConnectionId id, WindowLayout layout, CancellationToken cancellationToken);

    /// <summary>
    /// Forgets the cluster's layout, after which GetAsync hands back the default again.
    /// </summary>
    Task RemoveAsync(ConnectionId id, CancellationToken cancellationToken);

    /// <summary>The size a dialog was last left at, by whichever dialog asks under this key; null where none was
    /// saved.</summary>
    Task<DialogSize?> GetDialogSizeAsync(string key, CancellationToken cancellationToken);

    /// <summary>Keeps the size under the key, overwriting what it replaces. The place is never kept — a dialog is told
    /// where to be each time it opens.</summary>
    Task SaveDialogSizeAsync(string key, DialogSize size, CancellationToken cancellationToken);
}
