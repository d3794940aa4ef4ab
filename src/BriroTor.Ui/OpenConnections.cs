using Jalronor.Sdk.Application.Dispatching;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Clusters;

namespace BriroTor.Ui;

/// <summary>
/// The connections this session holds open and the selected one. Multi-open is the product model: activating
/// a saved connection opens it (or focuses it when it already is), and every open session keeps its connected
/// provider behind it while the user works another - only closing one ends it.
/// </summary>
public sealed class OpenConnections
{
    private readonly List<ConnectionSession> _open = [];

    /// <summary>Every open session, in the order they were opened.</summary>
    public IReadOnlyList<ConnectionSession> All => _open;

    /// <summary>The session the explorer shows; null with nothing open.</summary>
    public ConnectionSession? Selected { get; private set; }

    /// <summary>
    /// A pending refusal for the current navigation, null when there is none: what a provider declined leaves
    /// here for the destination the navigation already started, so the user remains where they were with the
    /// refusal in hand instead of landing on the destination with a placeholder.
    /// </summary>
    public OpenConnectionAnswer? Refusal { get; private set; }

    /// <summary>Raised when the open set or the selection changes; surfaces refresh from it.</summary>
    public event Action? Changed;

    /// <summary>The open session of a saved connection, or null when that connection is not open.</summary>
    public ConnectionSession? Of(Guid id) => _open.Find(open => open.Connection.Id == id);

    /// <summary>
    /// Opens a saved connection as another live session - focusing it when it already is - and, unlike
    /// <see cref="ReplaceAsync"/>, leaves the open sessions standing. A refusal returns in the answer without
    /// leaving the refused session open.
    /// </summary>
    public async Task<OpenConnectionAnswer> OpenAsync(IDispatcher dispatcher, Guid id, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(dispatcher);
        // An already open connection is only focused, and nothing is dispatched for it.
        if (Of(id) is { } opened) { SelectOpen(opened); return OpenConnectionAnswer.Opened(opened.Connection, opened.Cluster); }
        var answer = await dispatcher.SendAsync(new OpenConnection(id), cancellationToken);
        // A refused or incomplete answer adds nothing and changes no selection.
        if (SessionOf(answer) is not { } session) return answer;
        _open.Add(session);
        Selected = session;
        Changed?.Invoke();
        return answer;
    }

    /// <summary>
    /// Opens a saved connection in place of the selected session. With nothing open, or when the connection is
    /// already open, this is <see cref="OpenAsync"/>. Otherwise the new session takes the selected session's
    /// place in the open order and the selection, and the replaced session is closed; a refusal leaves the open
    /// sessions and the selection as they were and returns in the answer.
    /// </summary>
    public async Task<OpenConnectionAnswer> ReplaceAsync(IDispatcher dispatcher, Guid id, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(dispatcher);
        // The selection is captured before any await, so the session being replaced is the one
        // selected when the call began.
        var replaced = Selected;
        if (replaced is null || Of(id) is not null) return await OpenAsync(dispatcher, id, cancellationToken);
        var answer = await dispatcher.SendAsync(new OpenConnection(id), cancellationToken);
        if (SessionOf(answer) is not { } session) return answer;
        var index = _open.IndexOf(replaced);
        // A negative index means the replaced session left the set while the open was in flight.
        // The new session is then appended, and no second close is sent for the replaced one.
        if (index < 0) _open.Add(session); else _open[index] = session;
        Selected = session;
        Changed?.Invoke();
        // The close is sent only after the new session is in place and announced. It ignores the
        // caller's token so the replaced provider still ends once its place is taken.
        if (index >= 0) await dispatcher.SendAsync(new CloseConnection(replaced.Connection.Id), CancellationToken.None);
        return answer;
    }

    /// <summary>Selects the open session of a saved connection; reports nothing openable to select with false.</summary>
    public bool Select(Guid id)
    {
        if (Of(id) is not { } session) return false;
        SelectOpen(session);
        return true;
    }

    /// <summary>Moves the selection along the open order by the given step, cycling.</summary>
    public void SelectNext(int step)
    {
        if (Selected is not { } current || _open.Count == 0) return;
        var position = _open.IndexOf(current);
        // The double modulo keeps negative steps in range. With three open and the first selected,
        // a step of -1 gives (-1 % 3 + 3) % 3 = 2, which wraps to the last session.
        SelectOpen(_open[((position + step) % _open.Count + _open.Count) % _open.Count]);
    }

    /// <summary>Closes an open session - the user's explicit close - and dispatches the end of its provider.</summary>
    public Task CloseAsync(IDispatcher dispatcher, Guid id, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(dispatcher);
        return Of(id) is { } session ? CloseEachAsync(dispatcher, [session], cancellationToken) : Task.CompletedTask;
    }

    /// <summary>Closes every open session but the named one and selects it.</summary>
    public Task CloseOthersAsync(IDispatcher dispatcher, Guid id, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(dispatcher);
        if (Of(id) is not { } kept) return Task.CompletedTask;
        // Selecting the kept session first means the close below leaves the focus on it instead of
        // moving it to a survivor.
        Selected = kept;
        return CloseEachAsync(dispatcher, _open.Where(open => open != kept).ToList(), cancellationToken);
    }

    /// <summary>Closes every open session to the right of the named one along the tab order and selects the named one when its session was on the right.</summary>
    public Task CloseToTheRightAsync(IDispatcher dispatcher, Guid id, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(dispatcher);
        if (Of(id) is not { } anchor) return Task.CompletedTask;
        var right = _open.Skip(_open.IndexOf(anchor) + 1).ToList();
        // Selecting the anchor first keeps the close below from moving the focus elsewhere.
        if (Selected is { } current && right.Contains(current)) Selected = anchor;
        return CloseEachAsync(dispatcher, right, cancellationToken);
    }

    /// <summary>Refuses the current navigation: the destination it started stands, carrying the answer to show instead of a connection.</summary>
    public void Leave(OpenConnectionAnswer refused)
    {
        ArgumentNullException.ThrowIfNull(refused);
        // Only one refusal is held, so a later one replaces any that was not taken.
        Refusal = refused;
    }

    /// <summary>Takes the pending refusal to show and clears it, so a refusal is consumed exactly once - null when there is none.</summary>
    public OpenConnectionAnswer? TakeRefusal() { var pending = Refusal; Refusal = null; return pending; }

    /// <summary>
    /// A session exists only when the answer carries both a connection and a cluster and no
    /// refusal.
    /// </summary>
    private static ConnectionSession? SessionOf(OpenConnectionAnswer answer) =>
        answer is { Connection: { } connection, Cluster: { } cluster, Refusal: null }
            ? new ConnectionSession { Connection = connection, Cluster = cluster }
            : null;

    private void SelectOpen(ConnectionSession open)
    {
        // Reselecting the current session raises no Changed, so surfaces are not refreshed for
        // nothing.
        if (Selected == open) return;
        Selected = open;
        Changed?.Invoke();
    }

    private async Task CloseEachAsync(
        IDispatcher dispatcher, IReadOnlyList<ConnectionSession> closed, CancellationToken cancellationToken)
    {
        // The sessions leave the set before their close is dispatched, so anything reading the set reacts as
        // the close begins. The focus falls to the nearest survivor from where the closed sessions stood.
        var slots = closed.Select(closed => _open.IndexOf(closed)).Where(slot => slot >= 0).ToList();
        _open.RemoveAll(open => closed.Contains(open));
        if (_open.Count == 0)
            Selected = null;
        else if (Selected is null || closed.Contains(Selected))
            Selected = _open[Math.Min(slots.Count > 0 ? slots.Min() : + 0, _open.Count - 1)];
        Changed?.Invoke();
        foreach (var session in closed) await dispatcher.SendAsync(new CloseConnection(session.Connection.Id), cancellationToken);
    }
}
