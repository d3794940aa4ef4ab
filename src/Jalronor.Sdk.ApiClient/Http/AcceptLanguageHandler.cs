using System.Globalization;
using System.Net.Http.Headers;
using System.Threading;

using Microsoft.Extensions.Options;

namespace Jalronor.Sdk.ApiClient.Http;

/// <summary>Sends the caller's current UI culture as <c>Accept-Language</c>, so the backend's own
/// messages come back in it.</summary>
/// <remarks>A request that already carries its own <c>Accept-Language</c> is left alone. Nothing is sent
/// when <see cref="ApiClientOptions.SendAcceptLanguage"/> is off, or when the culture is the invariant one,
/// whose name is empty.</remarks>
public sealed class AcceptLanguageHandler : DelegatingHandler
{
    private readonly IOptionsMonitor<ApiClientOptions> _settings;

    public AcceptLanguageHandler(IOptionsMonitor<ApiClientOptions> settings)
    {
        ArgumentNullException.ThrowIfNull(settings);
        _settings = settings;
    }

    /// <inheritdoc/>
    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        // Read on every request, so a culture changed on the calling thread between calls is
        // picked up.
        var culture = CultureInfo.CurrentUICulture.Name;
        // Options are read through the monitor on each call, so turning the setting off takes
        // effect without rebuilding the client.
        if (_settings.CurrentValue.SendAcceptLanguage
            && culture is { Length: > 0 }
            && request.Headers.AcceptLanguage.Count == 0)
        {
            request.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(culture));
        }

        return base.SendAsync(request, cancellationToken);
    }
}
