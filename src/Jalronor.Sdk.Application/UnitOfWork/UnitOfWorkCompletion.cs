using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Application.UnitOfWork;

/// <summary>
/// How a unit of work is completed once the work behind it has run.
///
/// <para>
/// A work loop — a loop that plays through a queue of ordered steps, the way command handling does —
/// does not commit per step: it is one business transaction across the whole loop, and it commits once,
/// at the end, and only if every step succeeded.
/// </para>
/// </summary>
public static class UnitOfWorkCompletion
{
    /// <summary>
    /// Runs <paramref name="work"/> and completes the scope's unit of work once it is over.
    ///
    /// <para>
    /// If the work throws, it is rolled back, the effects waiting for the commit are discarded, and the
    /// exception goes on with its own type and message, exactly as the work raised it. If it returned,
    /// the unit of work is committed only when <paramref name="succeeded"/> says the work finished the
    /// way it should; when it did not, everything done inside it is rolled back and the waiting effects
    /// are discarded.
    /// </para>
    /// <para>
    /// Once the work is committed, the effects waiting for the commit are run; a failure among them is
    /// raised as an <see cref="AfterCommitEffectException"/>. A scope with no unit of work behind it
    /// completes nothing.
    /// </para>
    /// </summary>
    public static async Task RunAsync(
        IServiceProvider scope, Func<Task> work, Func<bool> succeeded, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(scope);
        ArgumentNullException.ThrowIfNull(work);
        ArgumentNullException.ThrowIfNull(succeeded);

        // Both are optional: a scope without a unit of work or without an effects queue still runs
        // the work, and the matching completion steps are skipped.
        var accessor = scope.GetService<IUnitOfWorkAccessor>();
        var effects = scope.GetService<IAfterCommitEffects>();

        try
        {
            await work();
        }
        catch
        {
            // Read after the work ran, since the work may be what opened the current unit of work.
            var rolledBack = accessor?.Current;
            if (rolledBack is not null)
            {
                // On cancellation too: someone who cancels a command is not owed its changes.
                await rolledBack.RollbackAsync(CancellationToken.None);
            }

            effects?.Discard();
            throw;
        }

        // Asked only after the work returned, so the predicate can read state the work left
        // behind.
        var finishedWell = succeeded();

        var unitOfWork = accessor?.Current;
        if (unitOfWork is not null)
        {
            // A commit that throws here escapes as itself, before any effect runs, and the effects
            // are left in the queue undiscarded.
            await CompleteAsync(unitOfWork, finishedWell, cancellationToken);
        }

        if (effects is null)
        {
            return;
        }

        if (finishedWell)
        {
            // Only now, when the commit has put the work beyond being taken back. Doing this before
            // the commit would be announcing a change that can still be rolled back.
            //
            // A failure here is not the command failing: the work is committed and cannot be taken
            // back, and the effect that was supposed to follow it did not happen. It is said so, on
            // its own, so a caller is not told the unit of work failed when in fact it had committed.
            try
            {
                await effects.RunAsync(cancellationToken);
            }
            catch (Exception exception)
            {
                throw new AfterCommitEffectException(exception);
            }
        }
        else
        {
            effects.Discard();
        }
    }

    /// <summary>
    /// Completes one unit of work, once: committed when the work it covers went through; rolled back
    /// when it did not, so a change that was taken back is not written.
    /// </summary>
    public static Task CompleteAsync(IUnitOfWork unitOfWork, bool succeeded, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(unitOfWork);

        // Rollback takes no token, so a cancelled caller cannot stop the changes from being
        // undone; the save honours cancellation.
        return succeeded
            ? unitOfWork.SaveChangesAsync(cancellationToken)
            : unitOfWork.RollbackAsync(CancellationToken.None);
    }
}
