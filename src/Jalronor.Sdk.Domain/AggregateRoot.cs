namespace Jalronor.Sdk.Domain;

/// <summary>
/// The root of an aggregate: it has an identity, and keeps the domain events it raised until they
/// are published.
/// </summary>
/// <typeparam name="TId">The type of the identifier.</typeparam>
public abstract class AggregateRoot<TId>
{
    private readonly List<IDomainEvent> _domainEvents = [];

    /// <summary>Gets the identity of the aggregate.</summary>
    public TId Id { get; init; } = default!;

    /// <summary>Gets the events raised and not yet published, in the order they were raised.</summary>
    public IReadOnlyList<IDomainEvent> DomainEvents => _domainEvents.AsReadOnly();

    /// <summary>Forgets the events raised, once they were published.</summary>
    public void ClearDomainEvents() => _domainEvents.Clear();

    /// <summary>Keeps an event to publish.</summary>
    protected void Raise(IDomainEvent domainEvent)
    {
        ArgumentNullException.ThrowIfNull(domainEvent);

        _domainEvents.Add(domainEvent);
    }
}
