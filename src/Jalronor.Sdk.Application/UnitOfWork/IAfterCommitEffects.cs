namespace Jalronor.Sdk.Application.UnitOfWork;

/// <summary>
/// An ordered buffer of <b>post-durable</b> effects: work that must not run until
/// the scoped state is durable, drained by the coordinator's exit path immediately
/// after a commit and before the unit is disposed.
/// <para>
/// The ordering that makes it sound: the buffer rides the scope opened by
/// <see cref="IUnitOfWorkOpener"/> and is enrolled the synchronous instant that
/// scope is bound, so an enqueue from any resolved service joins the outermost
/// envelope and no other. <see cref="RunAsync"/> flushes at the <b>write scope's</b>
/// own exit — after <c>CommitAsync</c>, before disposal — so activation itself
/// cannot fire and be undone by a rollback, a failure stops the drain at the
/// failing effect, and a cancellation abandons the remainder at its observation
/// point. Discarded when no commit occurs (a queued effect never runs after a
/// failed or cancelled commit); a buffer misused outside that scope cannot flush.
/// </para>
/// </summary>
public interface IAfterCommitEffects
{
    /// <summary>
    /// Queues an ordered effect to run after a successful commit.
    /// </summary>
    /// <param name="effect">The effect, receiving the scope's cancellation.</param>
    void Enqueue(System.Func<System.Threading.CancellationToken, System.Threading.Tasks.Task> effect);

    /// <summary>
    /// Flushes the queued effects in enqueue order. Run by the factory coordinator
    /// at the write scope's exit immediately after a commit; a no-op once drained
    /// or discarded (idempotent, so the orchestration-level and write-scope
    /// run-points compose).
    /// </summary>
    /// <param name="cancellationToken">The scope's cancellation, fed to each effect.</param>
    /// <returns>A task that completes when the buffered effects have run.</returns>
    System.Threading.Tasks.Task RunAsync(System.Threading.CancellationToken cancellationToken);

    /// <summary>
    /// Discards the queued effects on every exit that did not commit (a failed
    /// body or step, a commit or rollback failure, or a cancellation), run by
    /// the factory coordinator. A no-op when drained.
    /// </summary>
    void Discard();
}
