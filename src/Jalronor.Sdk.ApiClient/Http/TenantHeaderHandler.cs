/*
 * HTTP pipeline handler that sets the tenant header from the stored session before passing each
 * request on. A header the caller set is left alone. A header this handler wrote earlier on the
 * same request, marked by a request option, is removed and written again from the current session.
 */
using Jalronor.Sdk.ApiClient.Http;
using Jalronor.Sdk.ApiClient.Sessions;
using Jalronor.Sdk.Domain.Identifiers;
using Microsoft.Extensions.Options;

namespace Jalronor.Sdk.ApiClient.Http;

public sealed class TenantHeaderHandler : DelegatingHandler
{
    /// <summary>
    /// Marks requests whose tenant header this handler wrote, so that sending the same request
    /// again rewrites the header instead of keeping it.
    /// </summary>
    private static readonly HttpRequestOptionsKey<bool> WrittenHere = new("Jalronor.ApiClient.TenantWrittenHere");
    private readonly IApiSessionStore _sessions;
    private readonly IOptionsMonitor<ApiClientOptions> _settings;

    public TenantHeaderHandler(IApiSessionStore sessions, IOptionsMonitor<ApiClientOptions> settings)
    {
        ArgumentNullException.ThrowIfNull(sessions);
        ArgumentNullException.ThrowIfNull(settings);

        _sessions = sessions;
        _settings = settings;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        // Read on every send, so a changed header name takes effect on the next request.
        var header = _settings.CurrentValue.TenantHeader;
        var alreadyWritten = request.Options.TryGetValue(WrittenHere, out _);
        if (!request.Headers.Contains(header) || alreadyWritten)
        {
            var session = await _sessions.ReadAsync(cancellationToken).ConfigureAwait(false);
            // The header is removed even when no tenant follows. With no session, or an empty
            // tenant id, the request is sent without the header.
            request.Headers.Remove(header);

            if (session?.TenantId is { } tenant && !tenant.IsEmpty)
            {
                request.Headers.TryAddWithoutValidation(header, tenant.ToCanonicalString());
                request.Options.Set(WrittenHere, true);
            }
        }

        return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }
}
