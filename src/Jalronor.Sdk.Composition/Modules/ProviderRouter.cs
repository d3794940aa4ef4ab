using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Composition.Modules;

/// <summary>
/// An interface proxy that asks the provider the application chose for the method it was asked through, and only then.
/// </summary>
/// <remarks>
/// When the chosen provider cannot be resolved, a method that answers in a task answers in a faulted task, and any other
/// method throws. What the provider's method throws is rethrown as it was.
/// </remarks>
internal class ProviderRouter : DispatchProxy
{
    /// <summary>The port this router serves.</summary>
    private Type? _port;

    /// <summary>What resolves the provider of the port.</summary>
    private IServiceProvider? _services;

    /// <summary>How this one reads what was chosen.</summary>
    private ProviderSelection? _selection;

    /// <summary>The port serving what the application chose.</summary>
    public static object For(Type port, IServiceProvider services, ProviderSelection selection)
    {
        var router = (ProviderRouter)DispatchProxy.Create(port, typeof(ProviderRouter))!;
        router._port = port;
        router._services = services;
        router._selection = selection;
        return router;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        ArgumentNullException.ThrowIfNull(targetMethod);

        object service;
        try
        {
            // The key is read on every call, so a change of the setting takes effect at the next
            // call without rebuilding the router.
            service = _services!.GetRequiredKeyedService(_port!, _selection!.Current());
        }
        catch (Exception exception) when (Faulted(targetMethod.ReturnType, exception) is { } faulted)
        {
            // A method returning Task or Task<T> gets a faulted task; for any other return type
            // Faulted gives null, the filter fails and the exception propagates.
            return faulted;
        }

        try
        {
            return targetMethod.Invoke(service, args);
        }
        catch (TargetInvocationException exception) when (exception.InnerException is { } inner)
        {
            // The provider's own exception, as it would have been thrown without the router.
            ExceptionDispatchInfo.Capture(inner).Throw();
            // Never reached, because Throw always throws; it only satisfies the compiler.
            throw;
        }
    }

    /// <summary>The faulted task of the return type an async method of the port answers in, holding the refusal inside.</summary>
    /// <remarks>
    /// <see langword="null"/> for any other return type.
    /// </remarks>
    private static object? Faulted(Type returned, Exception refusal)
    {
        if (returned == typeof(Task))
        {
            return Task.FromException(refusal);
        }

        if (returned.IsGenericType && returned.GetGenericTypeDefinition() == typeof(Task<>))
        {
            var onResult = FromException.MakeGenericMethod(returned.GetGenericArguments()[0]);
            // FromException<T> is built once for each result type at call time, for example T =
            // int gives a Task<int>.
            return onResult.Invoke(null, new object[] { refusal });
        }

        return null;
    }

    /// <summary>
    /// Of the two public static FromException methods, the generic one is picked by
    /// IsGenericMethodDefinition.
    /// </summary>
    private static readonly MethodInfo FromException = typeof(Task)
        .GetMethods(BindingFlags.Public | BindingFlags.Static)
        .Single(method => method is { Name: "FromException", IsGenericMethodDefinition: true });
}
