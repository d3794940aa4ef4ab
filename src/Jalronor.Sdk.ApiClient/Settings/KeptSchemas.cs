using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Jalronor.Sdk.ApiClient.Apps;
using Jalronor.Sdk.ApiClient.Sessions;
using Jalronor.Sdk.AppCatalog.Contracts;

namespace Jalronor.Sdk.ApiClient.Settings;

/// <summary>
/// Every application's settings schema, kept per app under the key
/// <see cref="AppScopedClient.KeptUnder"/> gives for it, and cleared on sign-out.
/// </summary>
internal sealed class KeptSchemas : IClearedOnSignOut
{
    /// <summary>
    /// The kept schemas, by the key <see cref="AppScopedClient.KeptUnder"/> gives for
    /// their app.
    /// </summary>
    private readonly ConcurrentDictionary<string, SettingsResponse> _kept =
        new(StringComparer.Ordinal);

    /// <summary>Kept under the key <paramref name="app" /> stands for, or
    /// <see langword="null" /> when nothing has been kept under it yet.</summary>
    public SettingsResponse? Read(string? app)
        => _kept.GetValueOrDefault(AppScopedClient.KeptUnder(app));

    /// <summary>Keeps <paramref name="read" /> under the key
    /// <paramref name="app" /> stands for, replacing whatever was kept there.</summary>
    public void Keep(string? app, SettingsResponse read)
    {
        // Null is refused, so a null from Read always means nothing has been kept.
        ArgumentNullException.ThrowIfNull(read);
        // Keys compare ordinally, so apps differing only in case are kept apart. Concurrent keeps
        // for one app leave whichever wrote last.
        _kept[AppScopedClient.KeptUnder(app)] = read;
    }

    /// <summary>Forgets what was kept for <paramref name="app" />, so its next
    /// reader earns a fresh read of it.</summary>
    public void Forget(string? app)
        => _kept.TryRemove(AppScopedClient.KeptUnder(app), out _);

    /// <summary>Forgets what was kept for every application at once — sign-out has no
    /// application to name, and must forget them all.</summary>
    public void ForgetEverything()
        => _kept.Clear();

    /// <inheritdoc />
    /// <remarks>Completes synchronously: clearing the dictionary needs no guard.</remarks>
    public Task ClearAsync(CancellationToken cancellationToken)
    {
        // Every app is forgotten, not one, and there is nothing to await.
        ForgetEverything();
        return Task.CompletedTask;
    }
}
