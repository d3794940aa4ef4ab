namespace Jalronor.Sdk.Application.Dispatching;

/// <summary>
/// Thrown when a command/query is dispatched with no corresponding handler registered.
/// </summary>
public sealed class HandlerNotFoundException : Exception
{
    /// <summary>
    /// Initializes a new <see cref="HandlerNotFoundException"/> for the missing handler type.
    /// </summary>
    /// <param name="handlerType">The expected handler interface type that was not found.</param>
    public HandlerNotFoundException(Type handlerType)
        : base($"No handler of type '{handlerType}' is registered.")
    {
        // Kept so callers can see which closed handler interface was missing without parsing the
        // message.
        this.HandlerType = handlerType;
    }

    /// <summary>The expected handler interface type that was not found.</summary>
    public Type HandlerType { get; }
}
