using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Application.DomainEvents.Internal;

/// <summary>
/// Base for the per-event-type wrapper the publisher caches and invokes. The wrapper invokes
/// <see cref="IDomainEventHandler{TEvent}"/>, so the handlers can be resolved from whatever
/// provider it is handed.
/// </summary>
internal abstract class DomainEventHandlerWrapperBase
{
    public abstract Task PublishAsync(IDomainEvent domainEvent, IServiceProvider services, CancellationToken cancellationToken);
}

internal sealed class DomainEventHandlerWrapper<TEvent> : DomainEventHandlerWrapperBase where TEvent : IDomainEvent
{
    public override async Task PublishAsync(
        IDomainEvent domainEvent, IServiceProvider services, CancellationToken cancellationToken)
    {
        // The cast holds because the publisher picks this wrapper by the event's own runtime type.
        var typedEvent = (TEvent)domainEvent;

        // An event with no registered handler yields an empty sequence and is published to nobody
        // without error.
        foreach (var handler in services.GetServices<IDomainEventHandler<TEvent>>())
        {
            await handler.HandleAsync(typedEvent, cancellationToken);
        }
    }
}
