/*
 * Declares two layers of the identity surface: IIdentityApi is the Refit route map, and
 * IIdentityClient is the public contract that returns ApiResult types instead of Refit responses.
 * Anonymous routes take a bool request property that defaults to true, so callers can omit it and
 * the request still carries the marker; routes for the signed-in user, such as sign-out, resending
 * verification and the ./me routes, have no such parameter. The public RefreshAsync takes only a
 * cancellation token, unlike the route's RefreshRequest body, and every public method requires the
 * token rather than defaulting it.
 */
using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Identity.Contracts;
using Refit;

namespace Jalronor.Sdk.ApiClient.Identity;

/// <summary>
/// Refit declaration of the identity endpoints (credentials, external
/// sign-in, email verification, password reset and account management).
/// Anonymous routes carry the "Jalronor.ApiClient.Anonymous" request property
/// so the per-request policy can tell them apart.
/// </summary>
internal interface IIdentityApi
{
    // --- credentials ---

    [Post("./sign-up")]
    Task<IApiResponse<AccessResponse>> SignUpAsync([Body] SignUpRequest request, [Property("Jalronor.ApiClient.Anonymous")] bool anonymous = true, CancellationToken cancellationToken = default);

    [Post("./sign-in")]
    Task<IApiResponse<AccessResponse>> SignInAsync([Body] SignInRequest request, [Property("Jalronor.ApiClient.Anonymous")] bool anonymous = true, CancellationToken cancellationToken = default);

    [Post("./refresh")]
    Task<IApiResponse<AccessResponse>> RefreshAsync([Body] RefreshRequest request, [Property("Jalronor.ApiClient.Anonymous")] bool anonymous = true, CancellationToken cancellationToken = default);

    /// <summary>
    /// Sign-out has no anonymous property and no body, so it goes out as a plain request for the
    /// current session.
    /// </summary>
    [Post("./sign-out")]
    Task<IApiResponse> SignOutAsync(CancellationToken cancellationToken = default);

    // --- external sign-in ---

    [Get("./external/providers")]
    Task<IApiResponse<ExternalProvidersResponse>> ProvidersAsync([Property("Jalronor.ApiClient.Anonymous")] bool anonymous = true, CancellationToken cancellationToken = default);

    [Get("./password/policy")]
    Task<IApiResponse<PasswordPolicyResponse>> PasswordPolicyAsync([Property("Jalronor.ApiClient.Anonymous")] bool anonymous = true, CancellationToken cancellationToken = default);

    /// <summary>
    /// The provider name fills the path and the request body describes the start; the exchange
    /// route below is the separate step that returns an AccessResponse.
    /// </summary>
    [Post("./external/{provider}/start")]
    Task<IApiResponse<ExternalStartResponse>> StartExternalAsync(string provider, [Body] StartExternalRequest request, [Property("Jalronor.ApiClient.Anonymous")] bool anonymous = true, CancellationToken cancellationToken = default);

    [Post("./external/exchange")]
    Task<IApiResponse<AccessResponse>> ExchangeExternalAsync([Body] ExchangeExternalRequest request, [Property("Jalronor.ApiClient.Anonymous")] bool anonymous = true, CancellationToken cancellationToken = default);

    // --- email verification ---

    [Post("./email/verify")]
    Task<IApiResponse<EmailVerificationResponse>> VerifyEmailAsync([Body] VerifyEmailRequest request, [Property("Jalronor.ApiClient.Anonymous")] bool anonymous = true, CancellationToken cancellationToken = default);

    /// <summary>
    /// Resending verification is not marked anonymous, unlike verifying with a request body above,
    /// and it sends no body.
    /// </summary>
    [Post("./email/verification")]
    Task<IApiResponse<EmailVerificationResponse>> ResendEmailVerificationAsync(CancellationToken cancellationToken = default);

    // --- password reset ---

    [Post("./password/reset-requests")]
    Task<IApiResponse> RequestPasswordResetAsync([Body] RequestPasswordResetRequest request, [Property("Jalronor.ApiClient.Anonymous")] bool anonymous = true, CancellationToken cancellationToken = default);

    /// <summary>
    /// Requesting and performing a reset both return bare IApiResponse, so only the status reports
    /// the outcome.
    /// </summary>
    [Post("./password/reset")]
    Task<IApiResponse> ResetPasswordAsync([Body] ResetPasswordRequest request, [Property("Jalronor.ApiClient.Anonymous")] bool anonymous = true, CancellationToken cancellationToken = default);

    // --- account management ---

    [Put("./me/name")]
    Task<IApiResponse<CurrentUserResponse>> RenameAsync([Body] RenameUserRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Changing the password and closing the account return no content, while renaming above
    /// returns a CurrentUserResponse.
    /// </summary>
    [Put("./me/password")]
    Task<IApiResponse> ChangePasswordAsync([Body] ChangePasswordRequest request, CancellationToken cancellationToken = default);

    [Post("./me/closure")]
    Task<IApiResponse> CloseAccountAsync([Body] CloseAccountRequest request, CancellationToken cancellationToken = default);

    [Get("./me")]
    Task<IApiResponse<CurrentUserResponse>> MeAsync(CancellationToken cancellationToken = default);
}

/// <summary>The public identity services surface: credentials, external sign-in, email verification, password reset and account management.</summary>
public interface IIdentityClient
{
    /// <summary>
    /// Each route above has a public counterpart of the same name, with the anonymous flag dropped
    /// and Refresh taking no body.
    /// </summary>
    Task<ApiResult<AccessResponse>> SignUpAsync(SignUpRequest request, CancellationToken cancellationToken);
    Task<ApiResult<AccessResponse>> SignInAsync(SignInRequest request, CancellationToken cancellationToken);
    /// <summary>Refresh the session's access.</summary>
    Task<ApiResult<AccessResponse>> RefreshAsync(CancellationToken cancellationToken);
    Task<ApiResult> SignOutAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Providers and PasswordPolicy need no input beyond the token, matching their anonymous GET
    /// routes.
    /// </summary>
    Task<ApiResult<ExternalProvidersResponse>> ProvidersAsync(CancellationToken cancellationToken);
    Task<ApiResult<PasswordPolicyResponse>> PasswordPolicyAsync(CancellationToken cancellationToken);
    Task<ApiResult<ExternalStartResponse>> StartExternalAsync(string provider, StartExternalRequest request, CancellationToken cancellationToken);
    Task<ApiResult<AccessResponse>> ExchangeExternalAsync(ExchangeExternalRequest request, CancellationToken cancellationToken);

    Task<ApiResult<EmailVerificationResponse>> VerifyEmailAsync(VerifyEmailRequest request, CancellationToken cancellationToken);
    Task<ApiResult<EmailVerificationResponse>> ResendEmailVerificationAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Routes without response content map to the non-generic ApiResult, which carries no payload.
    /// </summary>
    Task<ApiResult> RequestPasswordResetAsync(RequestPasswordResetRequest request, CancellationToken cancellationToken);
    Task<ApiResult> ResetPasswordAsync(ResetPasswordRequest request, CancellationToken cancellationToken);

    Task<ApiResult<CurrentUserResponse>> RenameAsync(RenameUserRequest request, CancellationToken cancellationToken);
    Task<ApiResult> ChangePasswordAsync(ChangePasswordRequest request, CancellationToken cancellationToken);
    Task<ApiResult> CloseAccountAsync(CloseAccountRequest request, CancellationToken cancellationToken);
    Task<ApiResult<CurrentUserResponse>> MeAsync(CancellationToken cancellationToken);
}
