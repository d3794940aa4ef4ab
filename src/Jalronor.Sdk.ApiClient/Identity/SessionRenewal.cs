using System.ComponentModel;

using Jalronor.Sdk.ApiClient.Sessions;

using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.ApiClient.Identity;

/// <summary>Renews the caller's session, once, whoever asked.</summary>
/// <remarks><para>A session lapses from inside a request: the call that finds an expired token is the call
/// that answers the <c>401</c>. The handler that sees the rejection asks here, and two of them arriving
/// together work out to one renewal, not two.</para>
/// <para><b>Renewals are counted.</b> A caller reads the count before it sends its request and hands it
/// to <see cref="RenewAsync"/>; when the count has moved on since, the session was already renewed and
/// is not renewed again.</para>
/// </remarks>
[EditorBrowsable(EditorBrowsableState.Never)]
internal sealed class SessionRenewal
{
    private readonly IServiceProvider _services;
    private readonly IApiSessionStore _sessions;
    /// <summary>
    /// Changed only while the gate is held, but read through Interlocked by handlers that take no
    /// lock.
    /// </summary>
    private long _renewals;
    /// <summary>
    /// One renewal at a time: a second caller waits here and then sees the count the first one
    /// moved on.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public SessionRenewal(IServiceProvider services, IApiSessionStore sessions)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(sessions);
        _services = services;
        _sessions = sessions;
    }

    /// <summary>How many renewals have succeeded.</summary>
    public long Renewals => Interlocked.Read(ref _renewals);

    /// <summary>Renews the caller's session, unless it already was renewed.</summary>
    /// <param name="renewalsWhenSent">The count of renewals the request was sent with.</param>
    /// <param name="cancellationToken">A token to stop waiting for the exchange.</param>
    /// <returns>
    /// <see langword="true"/> when the count had moved on, or the renewal succeeded; <see langword="false"/>
    /// when there is no stored session to renew, or the renewal failed, in which case the caller's
    /// rejection stands.
    /// </returns>
    /// <remarks><b>A failed renewal clears the store</b>, so a later request goes out as a signed-out
    /// caller rather than carrying the rejected session.</remarks>
    public async Task<bool> RenewAsync(long renewalsWhenSent, CancellationToken cancellationToken)
    {
        await _gate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // For example, a request sent at count 3 finds 4 here once another caller has renewed,
            // and it retries without renewing again.
            if (Renewals != renewalsWhenSent)
            {
                // Renewed since the rejected request was sent, by a caller that got here first.
                return true;
            }

            var stored = await _sessions.ReadAsync(cancellationToken).ConfigureAwait(false);
            // Checked again under the gate, because a failed renewal by an earlier caller may have
            // cleared the store while this one waited.
            if (stored?.RefreshToken is null)
            {
                return false;
            }

            // Resolved at call time rather than injected, because the identity client's own HTTP
            // pipeline depends on this class.
            var refreshed = await _services.GetRequiredService<IIdentityClient>()
                .RefreshAsync(cancellationToken).ConfigureAwait(false);
            if (refreshed.IsFailure)
            {
                // Anything stored is refused, and the next request must go out as a signed-out caller
                // rather than carrying the rejected session.
                await _sessions.ClearAsync(cancellationToken).ConfigureAwait(false);
                return false;
            }

            // Counted only after the new session is stored, so a caller that sees the new count
            // also finds the new tokens.
            Interlocked.Increment(ref _renewals);
            return true;
        }
        finally
        {
            _gate.Release();
        }
    }
}
