/*
 * Carries out the save command by translating the submitted view into domain settings, persisting
 * them through the repository and then publishing them to the shared AppSettingsState, which
 * raises Changed.
 */
using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;

using BriroTor.Contracts.Settings;

namespace BriroTor.Application.Settings;

/// <summary>Changes the configured settings of the application.</summary>
/// <param name="Settings">The configuration to save.</param>
public sealed record SaveAppSettings(SettingsView Settings) : ICommand;

/// <summary>The writer of the settings of the application.</summary>
internal sealed class SaveAppSettingsHandler : ICommandHandler<SaveAppSettings>
{
    private readonly IAppSettingsRepository _settings;
    private readonly AppSettingsState _state;

    public SaveAppSettingsHandler(IAppSettingsRepository settings, AppSettingsState state)
    {
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(state);

        _settings = settings;
        _state = state;
    }

    public async Task HandleAsync(SaveAppSettings command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);
        // A non-null command can still carry a null view, so both are checked before translation.
        ArgumentNullException.ThrowIfNull(command.Settings);

        var settings = SettingsTranslation.Settings(command.Settings);

        await _settings.SaveAsync(settings, cancellationToken).ConfigureAwait(false);

        // Runs only after SaveAsync completes, so a failed or cancelled save leaves Current
        // unchanged and raises no Changed; Current gets a view rebuilt from the saved settings,
        // not the caller's object.
        _state.Saved(SettingsTranslation.View(settings));
    }
}
