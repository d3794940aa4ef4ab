namespace Jalronor.Sdk.ApiClient.Sessions;

using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Identity.Contracts;
using Refit;

/// <summary>Writes an access granted by the service into the session store, so signing up and signing in keep the session the same way.</summary>
internal static class KeptSessions
{
    /// <summary>Awaits a call that grants access: a successful answer is written into the session store; the result is returned as it is either way.</summary>
    public static async Task<ApiResult<AccessResponse>> KeptAsync(this Task<IApiResponse<AccessResponse>> call, IApiSessionStore sessions, TimeProvider time, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(call);
        ArgumentNullException.ThrowIfNull(sessions);
        ArgumentNullException.ThrowIfNull(time);

        // A failed answer leaves the stored session as it was; only a successful answer that
        // carries a value replaces it.
        var result = await call.AsResultAsync().ConfigureAwait(false);
        if (result is { IsSuccess: true, Value: { } access })
        {
            await sessions.WriteAsync(
                new ApiSession
                {
                    AccessToken = access.AccessToken,
                    ExpiresAt = time.GetUtcNow().AddSeconds(access.ExpiresIn),
                    RefreshToken = access.RefreshToken,
                    TenantId = access.TenantId,
                    UserId = access.UserId,
                },
                cancellationToken).ConfigureAwait(false);
        }

        return result;
    }
}
