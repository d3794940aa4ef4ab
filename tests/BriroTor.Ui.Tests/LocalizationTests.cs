/*
 * Resolves the localizer from the program's services and checks that a key with an argument gives
 * its formatted text.
 */
using BriroTor.Ui.Screens.Welcome;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Tests;

/// <summary>The screens' words, read through the localization the program registers.</summary>
public sealed class LocalizationTests : ProgramContext
{
    [Fact]
    public void A_screen_reads_its_text_rather_than_its_key()
    {
        // The argument fills the placeholder, giving "Could not open orders.".
        var text = Services.GetRequiredService<IStringLocalizer<WelcomeScreen>>()["Welcome_OpenFailed", "orders"];

        // False means a text was found, not the key echoed back.
        Assert.False(text.ResourceNotFound);
        Assert.Equal("Could not open orders.", text.Value);
    }
}
