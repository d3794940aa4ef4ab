using System.Net;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http.Resilience;
using Microsoft.Extensions.Options;
using Polly;
using Polly.Retry;
using Polly.Timeout;

namespace Jalronor.Sdk.ApiClient.Resilience;

/// <summary>
/// The resilience pipeline the client's HttpClient carries – registered as its
/// resilience handler (Microsoft.Extensions.Http.Resilience).
/// </summary>
/// <remarks>
/// From the outside in: a total timeout over the whole call, a retry of the
/// idempotent methods, a circuit breaker, and a timeout on every attempt. A retry
/// replays the whole attempt, so every handler inside the pipeline runs again.
/// </remarks>
internal static class ApiResiliencePolicy
{
    /// <summary>The pipeline's name.</summary>
    public const string PipelineName = "Jalronor.ApiClient";

    /// <summary>GET, HEAD, OPTIONS, PUT, DELETE – RFC 9110 §9.2.2:
    /// their effect is unchanged by an attempt replayed. POST stays out: replaying
    /// a change that may already have happened is not safe.</summary>
    private static readonly HttpMethod[] SafeToMakeAgain =
        [HttpMethod.Get, HttpMethod.Head, HttpMethod.Options, HttpMethod.Put, HttpMethod.Delete];

    /// <summary>
    /// The statuses worth another attempt: request timeout, throttling and the
    /// temporary server errors.
    /// </summary>
    private static readonly HttpStatusCode[] TransientStatuses =
        [
            HttpStatusCode.RequestTimeout,
            HttpStatusCode.TooManyRequests,
            HttpStatusCode.InternalServerError,
            HttpStatusCode.BadGateway,
            HttpStatusCode.ServiceUnavailable,
            HttpStatusCode.GatewayTimeout,
        ];

    /// <summary>
    /// Registers the pipeline on the client's handler with its settings' boundaries.
    /// </summary>
    /// <param name="builder">The handler's builder.</param>
    /// <returns>The builder: for chaining.</returns>
    public static IHttpClientBuilder AddApiResilience(this IHttpClientBuilder builder)
    {
        // The handler is named, so its options are keyed by PipelineName; two registrations under
        // this name would collide.
        builder.AddResilienceHandler(PipelineName, Build);
        return builder;
    }

    private static void Build(ResiliencePipelineBuilder<HttpResponseMessage> pipeline,
        ResilienceHandlerContext context)
    {
        // Settings are read when the pipeline is built, not per request; later changes to the
        // options do not reach an already built pipeline.
        var settings = context.ServiceProvider.GetRequiredService<IOptions<ApiClientOptions>>()
            .Value.Resilience;

        // Disabled leaves the pipeline empty: no timeout, retry or breaker, only what the
        // HttpClient itself enforces.
        if (!settings.Enabled)
            return;

        // The registered TimeProvider drives every timeout, delay and break, so tests can replace
        // it to advance time.
        pipeline.TimeProvider = context.ServiceProvider.GetRequiredService<TimeProvider>();

        // The whole call's deadline, retries and their waits included.
        pipeline.AddTimeout(new HttpTimeoutStrategyOptions { Timeout = settings.TotalTimeout });

        // Zero or fewer retries add no retry strategy; the breaker and both timeouts still apply.
        if (settings.MaxRetries > 0)
        {
            // A bounded number of further attempts of the same request, with exponential
            // backoff and jitter; a Retry-After header sets the wait instead.
            pipeline.AddRetry(new HttpRetryStrategyOptions
            {
                ShouldHandle = WorthAnotherAttempt,
                MaxRetryAttempts = settings.MaxRetries,
                Delay = settings.RetryDelay,
                BackoffType = DelayBackoffType.Exponential,
                UseJitter = true,
                ShouldRetryAfterHeader = true,
            });
        }

        // Inside the retry, so the breaker counts every attempt.
        pipeline.AddCircuitBreaker(new HttpCircuitBreakerStrategyOptions
        {
            ShouldHandle = arguments =>
                ValueTask.FromResult(IsTransientFailure(arguments.Outcome)),
            FailureRatio = settings.BreakFailureRatio,
            BreakDuration = settings.BreakDuration,
        });

        // Innermost, so an attempt gives up alone while its retry is still owed.
        pipeline.AddTimeout(new HttpTimeoutStrategyOptions { Timeout = settings.AttemptTimeout });
    }

    /// <summary>
    /// Whether an outcome is worth another attempt of its call: only for a method
    /// safe to replay, and only for a passing failure.
    /// </summary>
    private static ValueTask<bool> WorthAnotherAttempt(RetryPredicateArguments<HttpResponseMessage> arguments)
    {
        var request = arguments.Context.GetRequestMessage();
        // A request without a method, or a POST or PATCH, is never retried, whatever the outcome.
        if (request?.Method is not { } method || !SafeToMakeAgain.Contains(method))
            return ValueTask.FromResult(false);

        return ValueTask.FromResult(IsTransientFailure(arguments.Outcome));
    }

    /// <summary>
    /// Whether an outcome says the exchange itself failed – a transport failure, an
    /// attempt's timeout, or one of the passing statuses – as opposed to a cancellation.
    /// </summary>
    private static bool IsTransientFailure(Outcome<HttpResponseMessage> outcome) =>
        outcome.Exception switch
        {
            OperationCanceledException => false,
            HttpRequestException or TimeoutRejectedException => true,
            not null => false,
            null when outcome.Result is { } response =>
                TransientStatuses.Contains(response.StatusCode),
            _ => false,
        };
}
