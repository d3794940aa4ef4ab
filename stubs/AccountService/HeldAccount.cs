// Stand-in for the Jalronor account service: its one account and the sessions signed in on it.
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace Stubs.AccountService;

/// <summary>The one account the stand-in knows, and the sessions opened on it while it runs.</summary>
public sealed class HeldAccount
{
    /// <summary>How long an access token lives, in seconds.</summary>
    public const int AccessLifetime = 900;

    private readonly string _password;
    private readonly TimeProvider _time;
    private readonly ConcurrentDictionary<string, HeldSession> _byAccess = new(StringComparer.Ordinal);

    /// <summary>Holds the account given at start; its ids are new for each run.</summary>
    public HeldAccount(string email, string password, TimeProvider time)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(email);
        ArgumentException.ThrowIfNullOrEmpty(password);
        ArgumentNullException.ThrowIfNull(time);
        Email = email;
        _password = password;
        _time = time;
    }

    /// <summary>The account's email.</summary>
    public string Email { get; }

    /// <summary>The name the account goes by: its email's local part.</summary>
    public string DisplayName => Email.Split('@')[0];

    /// <summary>The account's user id.</summary>
    public Guid UserId { get; } = Guid.NewGuid();

    /// <summary>The account's tenant.</summary>
    public Guid TenantId { get; } = Guid.NewGuid();

    /// <summary>Opens a session when the email (any case) and password are the account's; null otherwise.</summary>
    public HeldSession? SignIn(string? email, string? password) =>
        string.Equals(email, Email, StringComparison.OrdinalIgnoreCase)
        && password is not null
        && CryptographicOperations.FixedTimeEquals(
            System.Text.Encoding.UTF8.GetBytes(password), System.Text.Encoding.UTF8.GetBytes(_password))
            ? Open()
            : null;

    /// <summary>Swaps a live session's refresh token for a new session; null when no session holds it.</summary>
    public HeldSession? Refresh(string? refreshToken)
    {
        var held = _byAccess.Values.FirstOrDefault(session => string.Equals(session.RefreshToken, refreshToken, StringComparison.Ordinal));
        return held is not null && _byAccess.TryRemove(held.AccessToken, out _) ? Open() : null;
    }

    /// <summary>The live session an access token belongs to, or null when it is unknown or expired.</summary>
    public HeldSession? Of(string? accessToken) =>
        accessToken is not null && _byAccess.TryGetValue(accessToken, out var session) && session.ExpiresAt > _time.GetUtcNow()
            ? session
            : null;

    /// <summary>Ends the session of an access token.</summary>
    public void SignOut(HeldSession session) => _byAccess.TryRemove(session.AccessToken, out _);

    private HeldSession Open()
    {
        var session = new HeldSession(Token(), Token(), Guid.NewGuid(), _time.GetUtcNow().AddSeconds(AccessLifetime));
        _byAccess[session.AccessToken] = session;
        return session;
    }

    private static string Token() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
}
