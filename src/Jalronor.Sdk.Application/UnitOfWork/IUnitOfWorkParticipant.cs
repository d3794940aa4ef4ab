using Jalronor.Sdk.Domain;

namespace Jalronor.Sdk.Application.UnitOfWork;

/// <summary>
/// Pre-commit enlistment phase for a <see cref="IUnitOfWork"/>. Persistence adapters
/// implement this <b>inside the infrastructure siblings</b> — Application never depends
/// on persistence; the layer-specific implementations are discovered and enlisted as
/// a persistence participant by the SDK coordinator, which invokes them with the dispatch
/// root's collected events (after <see cref="IUnitOfWork.SaveChangesAsync"/> drains the main
/// collector and before the adapter flushes). Post-commit domain-event handling is the
/// host's application concern (a co-equal inlined phase inside the tail) — the coordinator
/// carries no event dispatcher. One production coordinator serves both hosts; no direct
/// caller exists outside the coordinator.
/// </summary>
public interface IUnitOfWorkParticipant
{
    /// <summary>Enlists before persisting.</summary>
    /// <param name="domainEvents">Events from persisted aggregates (outbox).</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>A task that completes once the participant has enlisted.</returns>
    System.Threading.Tasks.Task BeforeCommitAsync(
        System.Collections.Generic.IReadOnlyCollection<IDomainEvent> domainEvents,
        System.Threading.CancellationToken cancellationToken);
}
