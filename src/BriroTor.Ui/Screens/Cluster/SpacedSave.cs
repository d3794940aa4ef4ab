namespace BriroTor.Ui.Screens.Cluster;

/// <summary>
/// Spaces saves out so that at most one starts per <see cref="Interval"/>; requests that arrive
/// while a save is scheduled are folded into it.
/// </summary>
internal sealed class SpacedSave : IDisposable {
    private readonly TimeProvider _clock;
    private readonly Func<Func<Task>, Task> _onTheWindow;
    private readonly Func<CancellationToken, Task> _save;

    private DateTimeOffset? _last;
    private ITimer? _pending;

    public SpacedSave(
        TimeProvider clock,
        TimeSpan interval,
        Func<Func<Task>, Task> onTheWindow,
        Func<CancellationToken, Task> save)
    {
        ArgumentNullException.ThrowIfNull(clock);
        ArgumentNullException.ThrowIfNull(onTheWindow);
        ArgumentNullException.ThrowIfNull(save);

        _clock = clock;
        Interval = interval;
        _onTheWindow = onTheWindow;
        _save = save;
    }

    public TimeSpan Interval { get; }

    /// <summary>
    /// Asks for a save. If one is already scheduled, nothing more happens; otherwise the save
    /// runs now or is scheduled for when the window closes.
    /// </summary>
    /// <param name="cancellationToken">Cancels the save when it runs; not the wait.</param>
    public Task AskAsync(CancellationToken cancellationToken)
    {
        if (_pending is not null) {
            return Task.CompletedTask;
        }

        // Example: last save at 10:00:00 with a 5 s interval, asked at 10:00:02, waits 3 s. No
        // earlier save means zero wait.
        var wait = _last is { } last ? last + Interval - _clock.GetUtcNow() : TimeSpan.Zero;
        if (wait <= TimeSpan.Zero) {
            // The window is closed; saving now starts the next one.
            return SaveAsync(cancellationToken);
        }

        // One save at the end of the window covers every change made during it.
        _pending = _clock.CreateTimer(
            _ => {
                // The timer callback runs off the UI context, so the save is handed to onTheWindow
                // to run there; its task is discarded, so failures are not observed here.
                _ = _onTheWindow(() => SaveAsync(cancellationToken));
            },
            null,
            wait,
            Timeout.InfiniteTimeSpan);

        return Task.CompletedTask;
    }

    /// <summary>Saves now, whatever the window says: the record leaving has to be saved, not lost.</summary>
    public void Flush()
    {
        // With nothing scheduled there is nothing unsaved, so closing does not save again.
        if (_pending is null) {
            return;
        }

        _ = SaveAsync(CancellationToken.None);
    }

    public void Dispose() => Flush();

    // Takes the window before starting the save, so later callers see it at once.
    private Task SaveAsync(CancellationToken cancellationToken)
    {
        // Disposing the timer stops a scheduled save from running twice after a flush.
        _pending?.Dispose();
        _pending = null;
        // Stamping the start time, not the finish, keeps saves spaced from start to start.
        _last = _clock.GetUtcNow();

        return _save(cancellationToken);
    }
}
