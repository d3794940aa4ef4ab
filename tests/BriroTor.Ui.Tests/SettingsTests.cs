/*
 * Renders the settings and about dialogs in the shared program context. The saved theme is checked
 * by querying the stored settings through the dispatcher. The about text must contain the
 * configured running version and the Kafka client library's version string.
 */
using BriroTor.Application.Settings;
using BriroTor.Contracts.Settings;
using BriroTor.Ui.Components.Settings;
using Confluent.Kafka;

namespace BriroTor.Ui.Tests;

/// <summary>The settings and about dialogs behind the gear.</summary>
public sealed class SettingsTests : ProgramContext
{
    [Fact]
    public async Task The_settings_dialog_saves_the_chosen_theme_and_closes()
    {
        var closed = false;
        var dialog = Render<SettingsDialog>(parameters => parameters.Add(settings => settings.OnClose, () => closed = true));

        // The id is matched on its '-theme' suffix, so any prefix before it is accepted.
        dialog.Find("select[id$='-theme']").Change("dark");
        dialog.Find("section.dialog form").Submit();

        dialog.WaitForAssertion(() => Assert.True(closed));
        Assert.Equal(ThemePreference.Dark, (await Dispatcher.QueryAsync(new GetAppSettings())).Theme);
    }

    [Fact]
    public void The_about_dialog_shows_the_running_version_and_the_kafka_clients()
    {
        var dialog = Render<AboutDialog>();

        var facts = dialog.WaitForElement(".about-facts").TextContent;
        Assert.Contains(Running, facts);
        Assert.Contains(Library.VersionString, facts);
    }
}
