/*
 * Defines the Identity service's HTTP paths. Each segment is relative to Prefix, and each full
 * route joins Prefix and its segment at compile time. Routes that carry a provider name can't be
 * constants, so two helpers build them at runtime and escape the name so it stays one path
 * segment.
 */
namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// The HTTP surface of the Identity service — the wire contract between the service's controllers
/// and every HTTP consumer.
/// </summary>
public static class IdentityRoutes
{
    /// <summary>The base path of the service's endpoint group.</summary>
    public const string Prefix = "/identity";

    /// <summary>
    /// Segment constants are relative to Prefix; the full routes below prepend it, so SignUp
    /// becomes "/identity/sign-up".
    /// </summary>
    public const string SignUpSegment = "/sign-up";

    public const string SignInSegment = "/sign-in";

    public const string RefreshSegment = "/refresh";

    public const string SignOutSegment = "/sign-out";

    public const string MeSegment = "/me";

    public const string RenameSegment = "/me/name";

    public const string ChangePasswordSegment = "/me/password";

    public const string CloseAccountSegment = "/me/closure";

    /// <summary>
    /// {provider} is a route template placeholder; ExternalStartOf builds the matching concrete
    /// path for one provider.
    /// </summary>
    public const string ExternalStartSegment = "/external/{provider}/start";

    public const string ExternalCallbackSegment = "/external/{provider}/callback";

    public const string ExternalExchangeSegment = "/external/exchange";

    public const string ExternalProvidersSegment = "/external/providers";

    public const string DiscoverSegment = "/discover";

    public const string VerifyEmailSegment = "/email/verify";

    public const string ResendEmailVerificationSegment = "/email/verification";

    public const string RequestPasswordResetSegment = "/password/reset-requests";

    public const string ResetPasswordSegment = "/password/reset";

    public const string PasswordPolicySegment = "/password/policy";

    public const string SignUp = Prefix + SignUpSegment;

    public const string SignIn = Prefix + SignInSegment;

    public const string Refresh = Prefix + RefreshSegment;

    public const string SignOut = Prefix + SignOutSegment;

    public const string Me = Prefix + MeSegment;

    public const string Rename = Prefix + RenameSegment;

    public const string ChangePassword = Prefix + ChangePasswordSegment;

    public const string CloseAccount = Prefix + CloseAccountSegment;

    /// <summary>The path that starts the browser authorization flow with a provider.</summary>
    public static string ExternalStartOf(string provider)
    {
        // A null, empty or whitespace provider throws here, before any path is built.
        ArgumentException.ThrowIfNullOrWhiteSpace(provider);
        // Uri.EscapeDataString percent-encodes reserved characters, so a provider "a/b" becomes
        // "a%2Fb" and gives "/identity/external/a%2Fb/start" rather than an extra path level.
        return Prefix + "/external/" + Uri.EscapeDataString(provider) + "/start";
    }

    /// <summary>The path the identity service's browser handlers use as the provider's redirect target.</summary>
    public static string ExternalCallbackOf(string provider)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(provider);
        // Uses the same escaping as ExternalStartOf; the literal pieces must keep the shape of
        // ExternalCallbackSegment so the built path matches the route template.
        return Prefix + "/external/" + Uri.EscapeDataString(provider) + "/callback";
    }

    public const string ExternalExchange = Prefix + ExternalExchangeSegment;

    public const string ExternalProviders = Prefix + ExternalProvidersSegment;

    public const string Discover = Prefix + DiscoverSegment;

    public const string VerifyEmail = Prefix + VerifyEmailSegment;

    public const string ResendEmailVerification = Prefix + ResendEmailVerificationSegment;

    public const string RequestPasswordReset = Prefix + RequestPasswordResetSegment;

    public const string ResetPassword = Prefix + ResetPasswordSegment;

    public const string PasswordPolicy = Prefix + PasswordPolicySegment;
}
