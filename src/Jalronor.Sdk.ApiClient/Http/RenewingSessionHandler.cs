using System.ComponentModel;
using System.Net;

using Jalronor.Sdk.ApiClient.Identity;
using Jalronor.Sdk.ApiClient.Sessions;

namespace Jalronor.Sdk.ApiClient.Http;

/// <summary>Renews a lapsed session and retries the request that discovered it.</summary>
/// <remarks><para>A session lapses from inside a request: the call that finds an expired token is the
/// call that answers the <c>401</c>. This handler asks <see cref="SessionRenewal"/> to renew the stored
/// session, and retries the request once. <b>Once, because the retry's <c>401</c> is an answer, not a
/// lapse</b>: it is returned as it is.</para>
/// <para><b>Anonymous requests are exempt</b>, and so is a client with no stored refresh token.</para>
/// <para>A body that cannot be read a second time ends the request at the rejection rather than being
/// sent again.</para>
/// <para><b>A request is answered with the renewal count it was sent with</b>, so a session someone else
/// renewed meanwhile is not renewed a second time.</para></remarks>
[EditorBrowsable(EditorBrowsableState.Never)]
internal sealed class RenewingSessionHandler : DelegatingHandler
{
    private readonly IApiSessionStore _sessions;
    private readonly SessionRenewal _renewal;

    /// <summary><see cref="IApiSessionStore"/> is a singleton, so the client and these handlers see the
    /// same holder.</summary>
    public RenewingSessionHandler(IApiSessionStore sessions, SessionRenewal renewal)
    {
        ArgumentNullException.ThrowIfNull(sessions);
        ArgumentNullException.ThrowIfNull(renewal);
        _sessions = sessions;
        _renewal = renewal;
    }

    /// <inheritdoc/>
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        // Read before sending, so a renewal that finishes while this request is in flight is
        // recognised and not repeated.
        var renewals = _renewal.Renewals;

        var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        // Only a 401 from a request that is not anonymous starts a renewal; every other answer
        // goes back unchanged.
        if (response.StatusCode != HttpStatusCode.Unauthorized || request.IsAnonymous())
        {
            return response;
        }

        // Only a session this client holds has something to be renewed with: a client with none has no
        // refresh token to post, and its 401 is handed to the caller as is.
        var stored = await _sessions.ReadAsync(cancellationToken).ConfigureAwait(false);
        // Checked before taking the renewal gate, so a signed-out client's 401 never waits behind
        // another caller's renewal.
        if (stored?.RefreshToken is null)
        {
            return response;
        }

        // Not renewed, and not renewable: the rejection stands.
        if (!await _renewal.RenewAsync(renewals, cancellationToken).ConfigureAwait(false))
        {
            return response;
        }

        // The copy is made only after renewal succeeds, so a 401 that is not retried never has its
        // body buffered.
        var retry = await CopyOfAsync(request, cancellationToken).ConfigureAwait(false);
        if (retry is null)
        {
            return response;
        }

        // The rejected answer is disposed only once a retry is certain; on every earlier exit it
        // goes back to the caller.
        response.Dispose();
        // The retry goes down the same inner handlers, so the access token handler writes the
        // renewed token on it.
        return await base.SendAsync(retry, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>Copies a request the retry sends, so the original's answer can be read and discarded.</summary>
    /// <remarks>Method, URI, version, headers, options, and the content, replayed from its bytes.
    /// <see langword="null"/> when the content cannot be read a second time.</remarks>
    private static async Task<HttpRequestMessage?> CopyOfAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        HttpContent? content = null;
        if (request.Content is not null)
        {
            content = await CopyOfAsync(request.Content, cancellationToken).ConfigureAwait(false);
            if (content is null)
            {
                return null;
            }
        }

        var copy = new HttpRequestMessage(request.Method, request.RequestUri)
        {
            Content = content,
            Version = request.Version,
            VersionPolicy = request.VersionPolicy,
        };
        foreach (var header in request.Headers)
        {
            // Copied without validation, so headers that passed on the original are not rejected
            // or reformatted on the copy; the Authorization header and its mark come along and are
            // rewritten.
            _ = copy.Headers.TryAddWithoutValidation(header.Key, header.Value);
        }
        foreach (var option in request.Options)
        {
            // The options are replayed as opaque values under their names.
            copy.Options.Set(new HttpRequestOptionsKey<object?>(option.Key), option.Value);
        }

        return copy;
    }

    /// <summary>Buffers a content and returns a replayable copy, keeping its headers; <see langword="null"/>
    /// when the content cannot be read a second time.</summary>
    private static async Task<HttpContent?> CopyOfAsync(HttpContent content, CancellationToken cancellationToken)
    {
        byte[] bytes;
        try
        {
            // Reading the content fully is what makes it replayable; a stream that was already
            // consumed throws one of the caught exceptions.
            bytes = await content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception exception)
            when (exception is InvalidOperationException or NotSupportedException or IOException)
        {
            // Only these three exceptions mean the body cannot be read again; cancellation and
            // other errors still reach the caller.
            return null;
        }

        var copy = new ByteArrayContent(bytes);
        // Content headers such as Content-Type are copied so the server parses the retried body
        // the same way.
        foreach (var header in content.Headers)
        {
            _ = copy.Headers.TryAddWithoutValidation(header.Key, header.Value);
        }

        return copy;
    }
}
