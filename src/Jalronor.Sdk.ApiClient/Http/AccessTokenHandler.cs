using System.Net;
using System.Net.Http.Headers;

using Jalronor.Sdk.ApiClient.Sessions;

namespace Jalronor.Sdk.ApiClient.Http;

/// <summary><c>Authorization: Bearer</c> from the client's own stored access token, read per call.</summary>
/// <remarks><para>Without a stored session the handler writes nothing, and the backend's answer stands.
/// Anonymous requests get no credential.</para>
/// <para><b>A caller's own header is never overwritten.</b> Only a credential this handler wrote on an
/// earlier attempt of the same request is written again.</para></remarks>
public sealed class AccessTokenHandler : DelegatingHandler
{
    /// <summary>Marks a request whose <c>Authorization</c> this handler wrote, so a retry can tell it apart
    /// from a caller's own.</summary>
    private static readonly HttpRequestOptionsKey<bool> WrittenHere = new("Jalronor.ApiClient.AuthorizationWrittenHere");

    private readonly IApiSessionStore _sessions;

    /// <summary><see cref="IApiSessionStore"/> is a singleton, so the client and these handlers see the
    /// same holder.</summary>
    public AccessTokenHandler(IApiSessionStore sessions)
    {
        ArgumentNullException.ThrowIfNull(sessions);
        _sessions = sessions;
    }

    /// <inheritdoc/>
    /// <remarks>When there is no stored session, a credential this handler wrote on an earlier attempt is
    /// cleared rather than left standing: <c>request</c> is reused across retries, and a rejected token
    /// would otherwise be re-sent by every retry before <see cref="RenewingSessionHandler"/> asks for a
    /// renewal. The mark is recorded on the request options, because the header alone cannot tell this
    /// handler's credential from a caller's.</remarks>
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        // The mark is read before the header is touched, because this attempt may replace or
        // remove the header.
        var writtenHere = request.Options.TryGetValue(WrittenHere, out _);
        // An anonymous request is skipped even when it carries this handler's mark.
        if ((request.Headers.Authorization is null || writtenHere) && !request.IsAnonymous())
        {
            // A credential we wrote ourselves last attempt goes again, now against storage as it is. One
            // we did not write is never overwritten.
            var stored = await _sessions.ReadAsync(cancellationToken).ConfigureAwait(false);
            // Read on every attempt, so a retry after renewal carries the new access token rather
            // than the rejected one.
            if (stored is not null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", stored.AccessToken);
                // Set each time a credential is written, so a later attempt with the same mark may
                // replace it.
                request.Options.Set(WrittenHere, true);
            }
            else if (writtenHere)
            {
                // Only this handler's own header is removed; a caller's header is never cleared
                // here.
                request.Headers.Authorization = null;
            }
        }

        return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }
}
