using BriroTor.Ui.Components.Feedback;

namespace BriroTor.Ui;

/// <summary>
///     The shell's notification queue: success confirmations and failure reports, each one
///     timestamped the moment it arrives. Success confirmations self-dismiss after
///     <see cref="SuccessLifetime"/> — unless the person has expanded one to read a failure
///     report inside it, and failure reports stay until the person dismisses them. The clock is
///     <see cref="TimeProvider"/>, so the lifetimes stay testable without sleeping.
/// </summary>
public sealed class Notifications : IDisposable
{
    public static readonly TimeSpan SuccessLifetime = TimeSpan.FromSeconds(5);

    private readonly TimeProvider _clock;
    private readonly Lock _turn = new();
    private readonly List<NotificationItem> _shown = [];
    /// <summary>
    /// Holds a timer only for a success that is showing and not expanded; failures never get one.
    /// </summary>
    private readonly Dictionary<Guid, ITimer> _timers = [];

    /// <summary>
    ///     Raised after the queue changes — an item arrived, expanded, or went — so the shell's
    ///     stack re-renders. Raised after the lock is released: subscribers re-read
    ///     <see cref="Shown"/>, so they need the queue's finished state.
    /// </summary>
    public event Action? Changed;

    /// <summary>
    ///     Everything on screen, oldest first — the order the stack renders, a new item landing
    ///     below the ones still showing.
    /// </summary>
    public IReadOnlyList<NotificationItem> Shown
    {
        get
        {
            // Hands out a copy, so the stack can iterate without the lock and later arrivals or
            // dismissals don't change a list already read.
            using (_turn.EnterScope()) return [.._shown];
        }
    }

    public Notifications(TimeProvider clock)
    {
        ArgumentNullException.ThrowIfNull(clock);
        _clock = clock;
    }

    /// <summary>
    ///     Shows a confirmation — a page, report, or export save that completed — green-themed,
    ///     timestamped now, dismissing itself after <see cref="SuccessLifetime"/>.
    /// </summary>
    /// <remarks>
    ///     No text: a success says what happened, and expanding a chiclet that carries nothing
    ///     longer would just re-announce the title it already shows.
    /// </remarks>
    public void Succeed(string title) => Succeed(title, []);

    /// <summary>
    ///     <see cref="Succeed(string)"/> with links: an export save's Open file and Open folder
    ///     buttons, now that the save page surfaces confirmations.
    /// </summary>
    public void Succeed(string title, IReadOnlyList<NotificationLink> links)
    {
        ArgumentException.ThrowIfNullOrEmpty(title);
        ArgumentNullException.ThrowIfNull(links);
        var item = new NotificationItem { Id = Guid.NewGuid(), Kind = NotificationKind.Success, Title = title, Links = links };
        using (_turn.EnterScope())
        {
            _shown.Add(item);
            // Started under the lock, so if the timer fires early its Dismiss waits for this entry
            // to be recorded first.
            StartTime(item.Id);
        }
        Changed?.Invoke();
    }

    /// <summary>Shows a failure report, red-themed and timestamped now; it stays until the person dismisses it.</summary>
    public void Fail(string title, string text) => Fail(title, text, []);

    /// <summary>
    ///     <see cref="Fail(string,string)"/> with links under the text — the <c>js-confirm</c>
    ///     pattern, where a partial-failure report offers the Items page as the route to whatever
    ///     did not land.
    /// </summary>
    public void Fail(string title, string text, IReadOnlyList<NotificationLink> links)
    {
        ArgumentException.ThrowIfNullOrEmpty(title);
        ArgumentNullException.ThrowIfNull(links);
        using (_turn.EnterScope())
        {
            // No timer here: a failure leaves only through Dismiss.
            _shown.Add(new NotificationItem { Id = Guid.NewGuid(), Kind = NotificationKind.Error, Title = title, Text = text, Links = links });
        }
        Changed?.Invoke();
    }

    /// <summary>
    ///     Expands a confirmation so the failure reports inside it show. Expanding freezes its
    ///     timer: the person has chosen to read it, and expanding it to read takes however long
    ///     it takes — the stack does not dismiss that out from under them.
    /// </summary>
    public void Expand(Guid id)
    {
        using (_turn.EnterScope())
        {
            // An unknown id or an item already expanded returns here, and no Changed is raised.
            if (!Turn(id, expanded: true)) return;
            // Removing the timer is what stops the self-dismissal; a failure has none, so nothing
            // is disposed.
            if (_timers.Remove(id, out var timer)) timer.Dispose();
        }
        Changed?.Invoke();
    }

    /// <summary>Collapses an expanded confirmation back down, restarting its dismissal clock if it is a success.</summary>
    public void Collapse(Guid id)
    {
        using (_turn.EnterScope())
        {
            if (!Turn(id, expanded: false)) return;
            var item = _shown.Find(item => item.Id == id);
            // The success gets a full new SuccessLifetime, not whatever was left before expanding.
            if (item is { Kind: NotificationKind.Success }) StartTime(id);
        }
        Changed?.Invoke();
    }

    /// <summary>Drops a notification — a success timing out, a failure being dismissed — and stops its timer if it had one.</summary>
    public void Dismiss(Guid id)
    {
        using (_turn.EnterScope())
        {
            // An unknown id returns here, as does a timer that fires after the person already
            // dismissed the item, so Changed is not raised twice.
            if (_shown.RemoveAll(item => item.Id == id) == 0) return;
            if (_timers.Remove(id, out var timer)) timer.Dispose();
        }
        Changed?.Invoke();
    }

    public void Dispose()
    {
        using (_turn.EnterScope())
        {
            // Only stops pending timers: items stay in the queue and Changed is not raised.
            foreach (var timer in _timers.Values) timer.Dispose();
            _timers.Clear();
        }
    }

    // The caller holds _turn.
    private void StartTime(Guid id) =>
        _timers[id] = _clock.CreateTimer(_ => Dismiss(id), null, SuccessLifetime, Timeout.InfiniteTimeSpan);

    // The caller holds _turn; false when there is nothing to turn, so the caller skips the render.
    private bool Turn(Guid id, bool expanded)
    {
        var at = _shown.FindIndex(item => item.Id == id);
        if (at < 0 || _shown[at].Expanded == expanded) return false;
        // Replaces the element instead of changing it, so lists already returned by Shown keep the
        // state they were read with.
        _shown[at] = _shown[at] with { Expanded = expanded };
        return true;
    }
}
