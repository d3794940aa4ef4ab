using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;

namespace Jalronor.Sdk.Desktop.Updates;

/// <summary>
/// The required-by-policy side of the update detector: a policy, published beside the desktop's releases, that names
/// a minimum version below which the desktop is required to update.
/// </summary>
/// <remarks>
/// Beside a feed, the policy is read at <c>policy.json</c> beneath its bucket of versions; beside none, no update is
/// required. A policy that cannot be reached or read requires no update, so an outage of the server never forces
/// every installed version to update.
/// </remarks>
internal sealed class DesktopUpdatePolicy
{
    /// <summary>Where the policy is published, beside the desktop's releases, so both releases and policy move together.</summary>
    public const string PolicyPath = "policy.json";

    private readonly IHttpClientFactory _clients;
    private readonly DesktopUpdatesOptions _options;
    private readonly ILogger _logger;

    public DesktopUpdatePolicy(IHttpClientFactory clients, DesktopUpdatesOptions options, ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(clients);
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(logger);

        _clients = clients;
        _options = options;
        _logger = logger;
    }

    /// <summary>Whether an update of the desktop is required because the version counted as its own is older than the minimum version this policy names.</summary>
    /// <remarks>Versions compare in semantic-version order.</remarks>
    public async Task<bool> RequiresUpdateAsync(CancellationToken cancellationToken)
    {
        var feed = _options.FeedAddress();

        // With no feed, or a current version that does not parse, nothing is fetched and no update
        // is required.
        if (feed is null || !SemanticVersion.TryParse(_options.CurrentVersion, out var current))
            return false;

        var address = new Uri(feed, PolicyPath);

        // Fetched on every call with no caching, so a newly published policy applies at the next
        // call.
        var policy = await ReadAsync(address, cancellationToken);

        if (policy is null)
            return false;

        if (!SemanticVersion.TryParse(policy.MinimumVersion, out var minimum))
        {
            _logger.LogWarning("The policy of updates at {Policy} names no semantic minimumVersion, so no update is mandatory.", address);

            return false;
        }

        // Only strictly older is required: current 1.4.0 with minimum 1.4.0 gives false, with
        // minimum 1.5.0 true.
        return current.CompareTo(minimum) < 0;
    }

    private async Task<Policy?> ReadAsync(Uri address, CancellationToken cancellationToken)
    {
        // JSON, HTTP and timeout failures become null. A cancellation the caller asked for
        // propagates, as do other exceptions.
        try
        {
            // Named, so settings registered for this name apply. The factory keeps the handler, so
            // disposing the client each read is allowed.
            using var client = _clients.CreateClient("Jalronor.Sdk.Desktop.Updates");
            using var response = await client.GetAsync(address, cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning("The policy of updates at {Policy} answered {Status}, so no update is mandatory.", address, (int)response.StatusCode);

                return null;
            }

            // A body of literal null deserializes to null; throwing routes it to the same warning
            // as malformed JSON.
            return await response.Content.ReadFromJsonAsync<Policy>(cancellationToken)
                ?? throw new JsonException("The policy is empty.");
        }
        catch (JsonException error)
        {
            _logger.LogWarning(error, "The policy of updates at {Policy} is not valid JSON, so no update is mandatory.", address);
        }
        catch (Exception error) when (error is HttpRequestException || error is OperationCanceledException && !cancellationToken.IsCancellationRequested)
        {
            _logger.LogWarning(error, "The policy of updates at {Policy} could not be reached, so no update is mandatory.", address);
        }

        return null;
    }

    private sealed record Policy
    {
        /// <summary>
        /// A missing key leaves this null, which then fails to parse and requires no update.
        /// </summary>
        [JsonPropertyName("minimumVersion")]
        public string? MinimumVersion { get; init; }
    }
}
