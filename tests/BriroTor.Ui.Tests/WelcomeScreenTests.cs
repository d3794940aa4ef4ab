/*
 * Renders the welcome screen on a fresh program context for each test. A connection saved through
 * the dispatcher must be listed. One saved through the dialog must close the dialog and join the
 * list. A blank name must keep the dialog open with a field error while the empty state stays in
 * place.
 */
using BriroTor.Application.Connections;
using BriroTor.Contracts.Connections;
using BriroTor.Ui.Screens.Welcome;

namespace BriroTor.Ui.Tests;

/// <summary>The welcome screen: the saved connections, and a new one saved through the connection dialog.</summary>
public sealed class WelcomeScreenTests : ProgramContext
{
    [Fact]
    public async Task The_saved_connections_are_listed()
    {
        // Saved before rendering, so the screen finds it when it loads its list.
        await Dispatcher.SendAsync(new SaveNewConnection("orders", "127.0.0.1:9092", ConnectionProtocol.Plaintext, null, "", ""));

        var screen = Render<WelcomeScreen>();

        screen.WaitForAssertion(() => Assert.Contains("orders", screen.Find("#welcome-list").TextContent));
    }

    [Fact]
    public void A_new_connection_saved_through_the_dialog_joins_the_list()
    {
        var screen = Render<WelcomeScreen>();
        screen.WaitForElement(".welcome-empty");

        Create(screen, "payments", "127.0.0.1:9093");

        // The dialog disappearing is the sign that the save succeeded; the list is checked only
        // after that.
        screen.WaitForAssertion(() => Assert.Empty(screen.FindAll("section.dialog")));
        Assert.Contains("payments", screen.Find("#welcome-list").TextContent);
    }

    [Fact]
    public void A_connection_with_no_name_is_refused_on_its_name()
    {
        var screen = Render<WelcomeScreen>();
        screen.WaitForElement(".welcome-empty");

        // A name of a single space is refused just like an empty one.
        Create(screen, " ", "127.0.0.1:9093");

        screen.WaitForAssertion(() => Assert.Equal("Enter a name.", screen.Find("section.dialog .text-field-error").TextContent));
        Assert.Equal("true", screen.Find("section.dialog input[id$='-name']").GetAttribute("aria-invalid"));
        // The empty-state class is still in the markup, which shows that nothing was saved.
        Assert.Contains("welcome-empty", screen.Markup);
    }

    // Opens the connection dialog with New, fills its name and servers, and submits it.
    private static void Create(IRenderedComponent<WelcomeScreen> screen, string name, string servers)
    {
        screen.FindAll(".welcome-bar button").First(button => button.TextContent.Contains("New connection")).Click();
        screen.WaitForElement("section.dialog input[id$='-name']").Input(name);
        screen.Find("section.dialog input[id$='-servers']").Input(servers);
        screen.Find("section.dialog form").Submit();
    }
}
