using Jalronor.Sdk.Composition.Settings;

namespace Jalronor.Sdk.ApiClient.Resilience;

/// <summary>
/// The values of the client's resilience pipeline, read where the pipeline is
/// registered.
/// </summary>
[Setting(Excluded = true)]
public sealed class ApiResilienceOptions
{
    /// <summary>The section's name, under <see cref="ApiClientOptions"/>.</summary>
    public const string SectionName = "Resilience";

    /// <summary>
    /// Whether the pipeline runs at all; on by default.
    /// </summary>
    public bool Enabled { get; set; } = true;

    /// <summary>The whole call's budget, every attempt and every wait between
    /// attempts included.</summary>
    public TimeSpan TotalTimeout { get; set; } = TimeSpan.FromSeconds(30);

    /// <summary>Every single attempt's budget, so a stalled attempt gives up
    /// without the whole call having to wait for it.</summary>
    public TimeSpan AttemptTimeout { get; set; } = TimeSpan.FromSeconds(10);

    /// <summary>How many further attempts a failed idempotent call gets; none
    /// when zero.</summary>
    public int MaxRetries { get; set; } = 3;

    /// <summary>
    /// The first retry's wait, doubling per attempt with jitter, and overridden by a
    /// Retry-After header the server sent.
    /// </summary>
    public TimeSpan RetryDelay { get; set; } = TimeSpan.FromSeconds(1);

    /// <summary>The breaker's trip ratio over its sampling window.</summary>
    public double BreakFailureRatio { get; set; } = 0.5;

    /// <summary>How long the route stays closed before one request is let through.</summary>
    public TimeSpan BreakDuration { get; set; } = TimeSpan.FromSeconds(30);
}
