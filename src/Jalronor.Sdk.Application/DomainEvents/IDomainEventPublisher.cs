using Jalronor.Sdk.Domain;

namespace Jalronor.Sdk.Application.DomainEvents;

/// <summary>
/// Publishes domain events raised by an aggregate to all registered <see cref="Handlers.IDomainEventHandler{TEvent}"/>s in process.
/// </summary>
public interface IDomainEventPublisher
{
    /// <summary>
    /// Publishes the aggregate's domain events to their registered handlers.
    /// </summary>
    Task PublishAsync<TId>(AggregateRoot<TId> aggregate, CancellationToken cancellationToken = default);
}
