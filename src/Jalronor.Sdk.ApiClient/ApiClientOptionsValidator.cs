using Jalronor.Sdk.ApiClient.Resilience;
using Microsoft.Extensions.Options;

namespace Jalronor.Sdk.ApiClient;

/// <summary>
/// Refuses an options instance whose values cannot have been meant: a client pointed at
/// no address, given no tenant header to name its tenant by, or given no time to be
/// answered in is reported as a validation failure rather than surfacing as a
/// <see cref="System.FormatException"/> or a request that never returns in the middle
/// of one.
/// </summary>
public sealed class ApiClientOptionsValidator : IValidateOptions<ApiClientOptions>
{
    /// <summary>The span an attempt must be given more than.</summary>
    private static readonly TimeSpan ShortestSpanACallCanBeGiven = TimeSpan.FromMilliseconds(10);

    /// <summary>The least a circuit breaker can stay open for: a span any shorter lets calls
    /// through again before a reply has had any chance to come back.</summary>
    private static readonly TimeSpan ShortestBreakABreakerCanBeGiven =
        TimeSpan.FromMilliseconds(500);

    /// <inheritdoc />
    public ValidateOptionsResult Validate(string? name, ApiClientOptions options)
    {
        // A missing options instance is a programming error, so it throws instead of being
        // reported as a failure.
        ArgumentNullException.ThrowIfNull(options);

        // Every failure is gathered, so one start-up reports every bad field at once rather than
        // stopping at the first.
        var failures = new List<string>();

        if (!string.IsNullOrWhiteSpace(options.BaseAddress) &&
            !IsHttpAddress(options.BaseAddress))
        {
            failures.Add($"The {nameof(options.BaseAddress)} field must be an absolute URI of scheme 'http' or " +
                         $"'https': '{options.BaseAddress}' is not a root a client can call.");
        }

        // A header name made only of whitespace counts as no name.
        if (string.IsNullOrWhiteSpace(options.TenantHeader))
        {
            failures.Add($"The {nameof(options.TenantHeader)} field must name a header: a call that names the " +
                         "tenant nowhere is a call the border reads as belonging to no tenant at all.");
        }

        // A zero timeout is refused as well as a negative one.
        if (options.Timeout <= TimeSpan.Zero)
        {
            failures.Add($"The {nameof(options.Timeout)} field must be greater than zero: a call given no time at " +
                         "all is a call that never happens.");
        }

        // Resilience failures join the same list, after the top-level ones.
        failures.AddRange(FailuresOf(options.Resilience));

        return failures.Count == 0 ? ValidateOptionsResult.Success : ValidateOptionsResult.Fail(failures);
    }

    /// <summary>The reasons the fields of <paramref name="resilience"/> cannot have been
    /// meant — an attempt given more time than the whole call, a negative retry count, a
    /// share of calls that is no share, or a break too short to matter.</summary>
    private static IReadOnlyCollection<string> FailuresOf(ApiResilienceOptions resilience)
    {
        var failures = new List<string>();

        // The floor is strict, so exactly 10 ms fails. The else means an attempt below the floor
        // gets one message, not a second one about the total.
        if (resilience.AttemptTimeout <= ShortestSpanACallCanBeGiven)
        {
            failures.Add($"The {nameof(resilience.AttemptTimeout)} field must be greater than " +
                         $"{ShortestSpanACallCanBeGiven.TotalMilliseconds} milliseconds: an attempt given no time at " +
                         "all is an attempt that never happens.");
        }
        else if (resilience.AttemptTimeout > resilience.TotalTimeout)
        {
            failures.Add($"The {nameof(resilience.AttemptTimeout)} field must not be greater than the " +
                         $"{nameof(resilience.TotalTimeout)} field: a single attempt cannot be given more time than " +
                         $"the whole call it is an attempt at.");
        }

        // Zero is allowed and means a single attempt with no retry.
        if (resilience.MaxRetries < 0)
        {
            failures.Add($"The {nameof(resilience.MaxRetries)} field must not be negative: no call is made fewer " +
                         $"times than once.");
        }

        // The range is (0, 1]: 1 is accepted and 0 is refused.
        if (resilience.BreakFailureRatio is <= 0 or > 1)
        {
            failures.Add($"The {nameof(resilience.BreakFailureRatio)} field must be greater than zero and not " +
                         $"greater than one: '{resilience.BreakFailureRatio}' is no share of the calls made.");
        }

        // Unlike the attempt floor, this one is inclusive, so exactly 500 ms passes.
        if (resilience.BreakDuration < ShortestBreakABreakerCanBeGiven)
        {
            failures.Add($"The {nameof(resilience.BreakDuration)} field must be at least " +
                         $"{ShortestBreakABreakerCanBeGiven.TotalMilliseconds} milliseconds: a border left alone for " +
                         "less than that is a border that was never left alone.");
        }

        // An empty list means every resilience field passed.
        return failures;
    }

    /// <summary>Whether <paramref name="baseAddress"/> is an absolute URI whose scheme
    /// names the reach of HTTP.</summary>
    private static bool IsHttpAddress(string baseAddress) =>
        Uri.TryCreate(baseAddress, UriKind.Absolute, out var uri) &&
        (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
}
