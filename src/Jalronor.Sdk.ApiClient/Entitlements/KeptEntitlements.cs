using System.Collections.Concurrent;
using Jalronor.Sdk.ApiClient.Apps;
using Jalronor.Sdk.ApiClient.Sessions;
using Jalronor.Sdk.Entitlements.Contracts;

namespace Jalronor.Sdk.ApiClient.Entitlements;

/// <summary>
/// The most recent photograph of what an app's people may do, kept so the verdict can be answered offline.
/// </summary>
/// <remarks>
/// <para>Keyed per app like every key that names the person; signing out clears it.</para>
/// </remarks>
internal sealed class KeptEntitlements : IClearedOnSignOut
{
    /// <summary>
    /// The separator sits between the app part and the tenant part. It is a character no app key or
    /// Guid text contains, so an app's prefix cannot run into another app's key.
    /// </summary>
    private const char AndTheTenant = '\0';
    private readonly ConcurrentDictionary<string, TenantEntitlementResponse> _kept = new(StringComparer.Ordinal);

    /// <summary>
    /// Reads the kept photograph.
    /// </summary>
    /// <param name="app">The app whose eyes they are.</param>
    /// <param name="tenant">The tenant the cached photograph is for, or <see langword="null"/> for the principal's account entitlements.</param>
    public TenantEntitlementResponse? Read(string app, Guid? tenant)
    {
        return _kept.GetValueOrDefault(KeptUnder(app, tenant));
    }

    /// <summary>
    /// Keeps the current entitlement photograph after a live fetch.
    /// </summary>
    public void Keep(string app, Guid? tenant, TenantEntitlementResponse read)
    {
        ArgumentNullException.ThrowIfNull(read);

        // The last write wins. A later fetch for the same app and tenant replaces the earlier
        // photograph whole.
        _kept[KeptUnder(app, tenant)] = read;
    }

    /// <summary>
    /// Forgets one app's photographs.
    /// </summary>
    public void Forget(string app)
    {
        // The separator is included so that forgetting app "a" does not also strike keys of an app
        // whose key merely starts with "a".
        var ofTheApp = AppScopedClient.KeptUnder(app) + AndTheTenant;
        // ConcurrentDictionary lets the keys be removed while they are enumerated. A photograph
        // kept during the loop may outlive it.
        foreach (var key in _kept.Keys.Where(key => key.StartsWith(ofTheApp, StringComparison.Ordinal)))
        {
            _kept.TryRemove(key, out _);
        }
    }

    /// <summary>
    /// Forgets every photograph every app kept.
    /// </summary>
    public void ForgetEverything()
    {
        _kept.Clear();
    }

    public Task ClearAsync(CancellationToken cancellationToken)
    {
        ForgetEverything();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The key a photograph is kept under: the app, the tenant the person chose to look at, and whether they chose one at all.
    /// </summary>
    private static string KeptUnder(string app, Guid? tenant)
    {
        // A null tenant adds nothing after the separator, so the account entitlements sit under
        // "app\0". A chosen tenant sits under "app\0" followed by the Guid text, and the two never
        // collide.
        return AppScopedClient.KeptUnder(app) + AndTheTenant + tenant;
    }
}
