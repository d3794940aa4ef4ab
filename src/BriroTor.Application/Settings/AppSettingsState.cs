using BriroTor.Contracts.Settings;

namespace BriroTor.Application.Settings;

/// <summary>The ambient state with the settings the application is configured with.</summary>
public sealed class AppSettingsState
{
    /// <summary>The settings the application is configured with.</summary>
    public SettingsView Current { get; private set; } = SettingsTranslation.View(Domain.Settings.AppSettings.Default);

    /// <summary>Happens when the settings change.</summary>
    public event Action? Changed;

    /// <summary>
    /// Reading replaces Current without raising Changed. Only Saved notifies listeners.
    /// </summary>
    internal void Read(SettingsView settings) => Current = settings;

    internal void Saved(SettingsView settings)
    {
        // Current is set before Changed is raised, so listeners read the new settings.
        Current = settings;
        Changed?.Invoke();
    }
}
