using System.ComponentModel;

using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.ApiClient.Sessions;
using Jalronor.Sdk.Identity.Contracts;

namespace Jalronor.Sdk.ApiClient.Identity;

/// <summary>Makes the session calls of <c>/api/identity</c>.</summary>
/// <remarks><para>Calls return an <see cref="ApiResult"/> or an <see cref="ApiResult{T}"/>, so a caller can
/// read a failed attempt as a value, without exceptions in the path.</para>
/// <para><b>The calls that open a session</b> (sign-up, sign-in, renewal, and the external exchange) are
/// sent anonymously, and the session they return is kept in the SDK's session store. Sign-out, and a
/// successful account close, clear that store and everything else that is cleared on sign-out.</para></remarks>
[EditorBrowsable(EditorBrowsableState.Never)]
internal sealed class IdentityClient : IIdentityClient
{
    private readonly IIdentityApi _api;
    private readonly IApiSessionStore _sessions;
    private readonly TimeProvider _time;
    /// <summary>
    /// A snapshot of the holders taken at construction, so sign-out walks the same list every time
    /// even if the enumerable passed in changes.
    /// </summary>
    private readonly IReadOnlyCollection<IClearedOnSignOut> _cleared;

    public IdentityClient(IIdentityApi api, IApiSessionStore sessions, TimeProvider time,
        IEnumerable<IClearedOnSignOut> cleared)
    {
        ArgumentNullException.ThrowIfNull(api);
        ArgumentNullException.ThrowIfNull(sessions);
        ArgumentNullException.ThrowIfNull(time);
        ArgumentNullException.ThrowIfNull(cleared);
        _api = api;
        _sessions = sessions;
        _time = time;
        // Copied into a collection once, so a lazy enumerable is not re-run on every sign-out.
        _cleared = [.. cleared];
    }

    /// <inheritdoc/>
    public async Task<ApiResult<AccessResponse>> SignUpAsync(SignUpRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        // Sent anonymously, so a stale session in the store is neither attached nor renewed while
        // a new one is being opened.
        return await KeptAsync(_api.SignUpAsync(request, anonymous: true, cancellationToken), cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult<AccessResponse>> SignInAsync(SignInRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        return await KeptAsync(_api.SignInAsync(request, anonymous: true, cancellationToken), cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult<AccessResponse>> RefreshAsync(CancellationToken cancellationToken)
    {
        // Renewal posts the stored refresh token; without one there is nothing to send and the
        // call does not reach the server.
        var stored = await _sessions.ReadAsync(cancellationToken).ConfigureAwait(false);
        if (stored?.RefreshToken is not { } refreshToken)
        {
            // A failure value rather than an exception, so callers and the renewal gate read "no
            // session" the same way as a refused renewal.
            return ApiResult<AccessResponse>.Failure(NoSession);
        }

        // Anonymous so the renewing handler never tries to renew the renewal itself, which would
        // otherwise recurse on its own 401.
        return await KeptAsync(_api.RefreshAsync(new RefreshRequest { RefreshToken = refreshToken },
            anonymous: true, cancellationToken), cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult> SignOutAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Sent with the current session attached, because the server needs to know which
            // session is ending.
            return await ApiResults.AsResultAsync(_api.SignOutAsync(cancellationToken)).ConfigureAwait(false);
        }
        finally
        {
            // The caller asked to be signed out, so the session ends whether or not the server could be
            // told on the way out.
            await LetGoAsync(cancellationToken).ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async Task<ApiResult<ExternalProvidersResponse>> ProvidersAsync(CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.ProvidersAsync(anonymous: true, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult<PasswordPolicyResponse>> PasswordPolicyAsync(CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.PasswordPolicyAsync(anonymous: true, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult<ExternalStartResponse>> StartExternalAsync(string provider,
        StartExternalRequest request, CancellationToken cancellationToken)
    {
        // The provider name goes into the path, so a blank one is refused rather than producing a
        // different route.
        ArgumentException.ThrowIfNullOrWhiteSpace(provider);
        ArgumentNullException.ThrowIfNull(request);

        return await ApiResults.AsResultAsync(_api.StartExternalAsync(provider, request,
            anonymous: true, cancellationToken)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult<AccessResponse>> ExchangeExternalAsync(ExchangeExternalRequest request,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        // The external exchange ends in a token pair, so it is kept like sign-in.
        return await KeptAsync(_api.ExchangeExternalAsync(request, anonymous: true, cancellationToken), cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult<EmailVerificationResponse>> VerifyEmailAsync(VerifyEmailRequest request,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        return await ApiResults.AsResultAsync(_api.VerifyEmailAsync(request, anonymous: true, cancellationToken)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult<EmailVerificationResponse>> ResendEmailVerificationAsync(
        CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.ResendEmailVerificationAsync(cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult> RequestPasswordResetAsync(RequestPasswordResetRequest request,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        return await ApiResults.AsResultAsync(_api.RequestPasswordResetAsync(request, anonymous: true, cancellationToken)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult> ResetPasswordAsync(ResetPasswordRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        return await ApiResults.AsResultAsync(_api.ResetPasswordAsync(request, anonymous: true, cancellationToken)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult<CurrentUserResponse>> RenameAsync(RenameUserRequest request,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        return await ApiResults.AsResultAsync(_api.RenameAsync(request, cancellationToken)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult> ChangePasswordAsync(ChangePasswordRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        return await ApiResults.AsResultAsync(_api.ChangePasswordAsync(request, cancellationToken)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult> CloseAccountAsync(CloseAccountRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        // Only a successful close clears the session; after a refusal the user is still signed in
        // and keeps the session.
        var result = await ApiResults.AsResultAsync(_api.CloseAccountAsync(request, cancellationToken)).ConfigureAwait(false);
        if (result.IsSuccess)
        {
            // The account is gone, so a cached session for it can only be refused.
            await LetGoAsync(cancellationToken).ConfigureAwait(false);
        }

        return result;
    }

    /// <inheritdoc/>
    public async Task<ApiResult<CurrentUserResponse>> MeAsync(CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.MeAsync(cancellationToken)).ConfigureAwait(false);

    /// <summary>The failure a renewal without a stored session answers with.</summary>
    private static ApiProblem NoSession => new()
    {
        Status = default,
        Code = "api.no-session",
        Detail = "There is no session to renew.",
    };

    /// <summary>The token-pair calls, each kept in the session store.</summary>
    private Task<ApiResult<AccessResponse>> KeptAsync(Task<Refit.IApiResponse<AccessResponse>> call,
        CancellationToken cancellationToken) => KeptSessions.KeptAsync(call, _sessions, _time, cancellationToken);

    /// <summary>Ends the session this client holds: the stored session, and whatever else it holds.</summary>
    private async Task LetGoAsync(CancellationToken cancellationToken)
    {
        // The store is cleared first, so a holder that fails while clearing cannot leave the
        // session behind.
        await _sessions.ClearAsync(cancellationToken).ConfigureAwait(false);
        foreach (var holder in _cleared)
        {
            // Holders are cleared one at a time in registration order; an exception stops the rest
            // and reaches the caller.
            await holder.ClearAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
