namespace Jalronor.Sdk.Security.Authorization;

using Jalronor.Sdk.Application.Pipeline;
using Jalronor.Sdk.Domain;
using Jalronor.Sdk.Security.Execution;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

/// <summary>
/// Decides whether the current user may have a streaming request handled, before the handler is
/// asked.
/// </summary>
/// <remarks>
/// <para>
/// The rules are decided before the first item is asked of the handler, so the work that was not
/// allowed is not done. A refusal here is thrown rather than returned, because a stream carries
/// many items rather than one <c>Result</c>; the exception carries the same error.
/// </para>
/// </remarks>
/// <typeparam name="TRequest">The request type.</typeparam>
/// <typeparam name="TItem">The type of each item the handler yields.</typeparam>
public sealed class AuthorizationStreamBehavior<TRequest, TItem> : IStreamPipelineBehavior<TRequest, TItem>
    where TRequest : notnull
{
    private readonly IExecutionContext _execution;
    private readonly IOptionsMonitor<AuthorizationOptions> _options;
    private readonly IEnumerable<IAuthorizationRule<TRequest>> _rules;
    private readonly ILogger<AuthorizationStreamBehavior<TRequest, TItem>> _logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="AuthorizationStreamBehavior{TRequest, TItem}"/> class.
    /// </summary>
    /// <param name="execution">The execution context.</param>
    /// <param name="options">Configuration for how undeclared work is decided.</param>
    /// <param name="rules">
    /// The authorization rules for <typeparamref name="TRequest"/>, in the order they run.
    /// </param>
    /// <param name="logger">The logger.</param>
    public AuthorizationStreamBehavior(
        IExecutionContext execution,
        IOptionsMonitor<AuthorizationOptions> options,
        IEnumerable<IAuthorizationRule<TRequest>> rules,
        ILogger<AuthorizationStreamBehavior<TRequest, TItem>> logger)
    {
        ArgumentNullException.ThrowIfNull(execution);
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(rules);
        ArgumentNullException.ThrowIfNull(logger);

        _execution = execution;
        _options = options;
        _rules = rules;
        _logger = logger;
    }

    /// <inheritdoc />
    public IAsyncEnumerable<TItem> Handle(
        TRequest request,
        StreamHandlerDelegate<TItem> next,
        CancellationToken cancellationToken)
    {
        // Handle is not an iterator, so a null next throws here, at the call. Everything in
        // DecidedAsync waits until the stream is first enumerated.
        ArgumentNullException.ThrowIfNull(next);
        return DecidedAsync(request, next, cancellationToken);
    }

    /// <summary>
    /// EnumeratorCancellation joins any token given later through WithCancellation with the one
    /// passed to Handle.
    /// </summary>
    private async IAsyncEnumerable<TItem> DecidedAsync(
        TRequest request,
        StreamHandlerDelegate<TItem> next,
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // Awaited before next is called, so the handler's stream is not even created until the
        // decision is through. A stream that is never enumerated is never decided and never run.
        await AuthorizationDecision<TRequest>.DecideAsync(
            request,
            _execution,
            _options,
            _rules,
            _logger,
            cancellationToken).ConfigureAwait(false);

        // The same token reaches the handler's enumerator as well as the decision.
        await foreach (var item in next().WithCancellation(cancellationToken).ConfigureAwait(false))
        {
            yield return item;
        }
    }
}
