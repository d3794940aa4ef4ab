namespace Jalronor.Sdk.Domain;

/// <summary>
/// Marks something that happened to an aggregate and that handlers in the process may act upon.
/// </summary>
public interface IDomainEvent;
