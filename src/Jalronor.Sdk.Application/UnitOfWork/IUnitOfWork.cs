using Jalronor.Sdk.Domain;

namespace Jalronor.Sdk.Application.UnitOfWork;

/// <summary>
/// The transaction boundary owned by application orchestration, one per dispatch
/// envelope. Commands/queries/stream-commands stay transaction-agnostic; analytical
/// stream-queries never take one.
/// <para>
/// A unit is <b>opened</b>, not injected: orchestration calls
/// <see cref="IUnitOfWorkOpener.Open"/> and disposes the returned value at the outermost
/// envelope exit. The unit of work <i>is</i> that lifetime owner — the commit agency,
/// the enlistment phase, and the outermost scope exit are three observations of one
/// entity. The accessor reads the reserved ambient member the <i>factory</i> binds for
/// the scope the opener opened; orchestration and every edge body resolve their data
/// access against the same bound instance, with no refresh step and no second type.
/// </para>
/// </summary>
public interface IUnitOfWork
{
    /// <summary>Commits the current unit of work, persisting aggregates and dispatching
    /// domain events through <see cref="IUnitOfWorkParticipant"/>.</summary>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>A task that completes once every write is durable and events are
    /// dispatched; the unit of work may not commit again afterwards.</returns>
    System.Threading.Tasks.Task SaveChangesAsync(System.Threading.CancellationToken cancellationToken);

    /// <summary>
    /// Abandons all work since the start of the scope this unit owns, every implementation
    /// performing the rollback its own transactional substrate supports: a relational
    /// adapter rolls back its transaction, a document adapter discards its change tracking,
    /// and a substrate with no such machinery restores in-memory state to its
    /// scope-entry mark.
    /// </summary>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>A task that completes once the rollback is applied.</returns>
    System.Threading.Tasks.Task RollbackAsync(System.Threading.CancellationToken cancellationToken = default);
}
