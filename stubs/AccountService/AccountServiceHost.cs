// Stand-in for the Jalronor account service: the identity, entitlements and billing routes the SDK's
// API client calls, answered for one account. No plan, feature or paid subscription is ever held.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Stubs.AccountService;

/// <summary>Builds the stand-in from its command line: <c>--port</c>, <c>--email</c> and <c>--password</c>.</summary>
public static class AccountServiceHost
{
    /// <summary>The problem code of a refused credential.</summary>
    public const string InvalidCredential = "identity.access.invalid_credential";

    /// <summary>The problem code of a request with no live session.</summary>
    public const string Unauthenticated = "identity.access.unauthenticated";

    /// <summary>The stand-in, listening on 127.0.0.1 at the given port (0 takes a free one).</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var port = builder.Configuration.GetValue<int?>("port") ?? throw new ArgumentException("--port is required.", nameof(args));
        var account = new HeldAccount(
            builder.Configuration["email"] ?? throw new ArgumentException("--email is required.", nameof(args)),
            builder.Configuration["password"] ?? throw new ArgumentException("--password is required.", nameof(args)),
            TimeProvider.System);
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");

        var app = builder.Build();
        var identity = app.MapGroup("/identity");

        identity.MapPost("/sign-in", (SignInBody credential) =>
            account.SignIn(credential.Email, credential.Password) is { } session
                ? Results.Ok(Access(account, session))
                : Refusal(InvalidCredential, "The email or password is not right."));

        identity.MapPost("/refresh", (RefreshBody body) =>
            account.Refresh(body.RefreshToken) is { } session
                ? Results.Ok(Access(account, session))
                : Refusal(Unauthenticated, "The refresh token holds no session."));

        identity.MapPost("/sign-out", (HttpContext http) =>
        {
            if (SessionOf(account, http) is not { } session)
            {
                return Refusal(Unauthenticated, "No session is signed in.");
            }

            account.SignOut(session);
            return Results.NoContent();
        });

        identity.MapGet("/me", (HttpContext http) =>
            SessionOf(account, http) is { } session
                ? Results.Ok(new
                {
                    userId = account.UserId,
                    displayName = account.DisplayName,
                    email = account.Email,
                    tenantId = account.TenantId,
                    sessionId = session.SessionId,
                    emailVerified = true,
                    access = Array.Empty<string>(),
                })
                : Refusal(Unauthenticated, "No session is signed in."));

        identity.MapPost("/email/verification", (HttpContext http) =>
            SessionOf(account, http) is not null
                ? Results.Ok(new { email = account.Email, verified = true })
                : Refusal(Unauthenticated, "No session is signed in."));

        // The tenant holds no plan and no feature: this stand-in lets nobody into a product.
        app.MapGet("/entitlements/tenant", (HttpContext http) =>
            SessionOf(account, http) is not null
                ? Results.Ok(new { plans = Array.Empty<object>(), features = Array.Empty<object>() })
                : Refusal(Unauthenticated, "No session is signed in."));

        // Nothing is paid for: no subscription, to any product.
        app.MapGet("/billing/subscriptions", (HttpContext http) =>
            SessionOf(account, http) is not null
                ? Results.Ok(new { subscriptions = Array.Empty<object>() })
                : Refusal(Unauthenticated, "No session is signed in."));

        app.MapGet("/billing/subscriptions/{product}", (string product, HttpContext http) =>
            SessionOf(account, http) is not null
                ? Results.Text("null", "application/json")
                : Refusal(Unauthenticated, "No session is signed in."));

        return app;
    }

    private static object Access(HeldAccount account, HeldSession session) => new
    {
        accessToken = session.AccessToken,
        tokenType = "Bearer",
        expiresIn = HeldAccount.AccessLifetime,
        refreshToken = session.RefreshToken,
        tenantId = account.TenantId,
        userId = account.UserId,
        displayName = account.DisplayName,
    };

    private static HeldSession? SessionOf(HeldAccount account, HttpContext http)
    {
        var authorization = http.Request.Headers.Authorization.ToString();
        return authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
            ? account.Of(authorization["Bearer ".Length..].Trim())
            : null;
    }

    private static IResult Refusal(string code, string detail) =>
        Results.Problem(detail: detail, statusCode: StatusCodes.Status401Unauthorized,
            extensions: new Dictionary<string, object?> { ["code"] = code });

    /// <summary>The sign-in body.</summary>
    private sealed record SignInBody(string? Email, string? Password);

    /// <summary>The refresh body.</summary>
    private sealed record RefreshBody(string? RefreshToken);
}
