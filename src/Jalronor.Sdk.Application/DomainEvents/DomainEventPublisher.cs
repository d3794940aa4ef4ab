using Jalronor.Sdk.Application.DomainEvents.Internal;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using System.Collections.Concurrent;

namespace Jalronor.Sdk.Application.DomainEvents;

/// <summary>
/// Publishes domain events to every handler registered for them, resolving
/// <see cref="IDomainEventHandler{TEvent}"/> through the service provider the publisher is given —
/// the publisher enumerates the collection of implementations registered there, so another event
/// type or another handler is one registration.
/// </summary>
public sealed class DomainEventPublisher : IDomainEventPublisher
{
    /// <summary>
    /// Static and shared across publishers, so the reflective wrapper is built once per event type
    /// for the life of the process; one entry per event type.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, DomainEventHandlerWrapperBase> Wrappers = new();

    private readonly IServiceProvider _services;

    public DomainEventPublisher(IServiceProvider services)
    {
        _services = services;
    }

    public async Task PublishAsync<TId>(AggregateRoot<TId> aggregate, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(aggregate);

        // Handlers run one after another; if one throws, the remaining events are not published
        // and the aggregate keeps all its events.
        foreach (var domainEvent in aggregate.DomainEvents)
        {
            var wrapper = Wrappers.GetOrAdd(domainEvent.GetType(), eventType =>
                (DomainEventHandlerWrapperBase)Activator.CreateInstance(
                    typeof(DomainEventHandlerWrapper<>).MakeGenericType(eventType))!);

            await wrapper.PublishAsync(domainEvent, _services, cancellationToken);
        }

        // Cleared only after every event was published, so a failure leaves the events on the
        // aggregate.
        aggregate.ClearDomainEvents();
    }
}
