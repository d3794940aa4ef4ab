namespace Jalronor.Sdk.Application.UnitOfWork;

/// <summary>
/// The effects that must wait for the commit, to be run once it is safe to run them.
///
/// This exists so that an effect — most importantly, handing a message to whoever might want it — cannot
/// be allowed to happen when the work it announces can still be taken back. Doing the effect inside the
/// commit would announce a change that is rolled back; doing it after is what this is for.
///
/// The caller does not choose the order. Every effect enqueued while a command runs is run when the work
/// is committed, in the order it was enqueued, and a failure in one is raised instead of running the ones
/// after it; or none of them is run, when the work is rolled back. Either way the queue is left empty.
/// </summary>
public sealed class AfterCommitEffects : IAfterCommitEffects
{
    private readonly Queue<Func<CancellationToken, Task>> _effects = new();

    public void Enqueue(Func<CancellationToken, Task> effect)
    {
        ArgumentNullException.ThrowIfNull(effect);
        _effects.Enqueue(effect);
    }

    public async Task RunAsync(CancellationToken cancellationToken)
    {
        try
        {
            // TryDequeue removes each effect before it runs, so an effect that throws is not left
            // at the head of the queue to be run again.
            while (_effects.TryDequeue(out var effect))
            {
                // Effects run one at a time, each awaited before the next is dequeued; an effect
                // enqueued while another runs is picked up by the same loop.
                await effect(cancellationToken);
            }
        }
        finally
        {
            // An effect that failed has still had its chance; running the ones that come after it
            // would announce a change after the one that could not be announced.
            _effects.Clear();
        }
    }

    /// <summary>
    /// Used on rollback and on failure: the effects are dropped unrun, and the queue is ready for
    /// nothing else.
    /// </summary>
    public void Discard() => _effects.Clear();
}
