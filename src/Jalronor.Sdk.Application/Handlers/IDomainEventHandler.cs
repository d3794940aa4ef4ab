using Jalronor.Sdk.Domain;

namespace Jalronor.Sdk.Application.Handlers;

/// <summary>
/// Handles a domain event raised by an aggregate and dispatched by the host
/// application after a commit.
/// </summary>
/// <typeparam name="TEvent">The domain event type it handles.</typeparam>
public interface IDomainEventHandler<TEvent>
    where TEvent : Jalronor.Sdk.Domain.IDomainEvent
{
    /// <summary>
    /// Reacts to the domain event.
    /// </summary>
    /// <param name="domainEvent">The domain event.</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    /// <returns>A task that completes when the event has been handled.</returns>
    System.Threading.Tasks.Task HandleAsync(
        TEvent domainEvent,
        System.Threading.CancellationToken cancellationToken);
}
