/*
 * Renders the account gate around child content against the account service fixture, whose only
 * account has no plan. A sign-in is typed and submitted, and the sign-in panel must give way to
 * the no-plan panel. The child content stays hidden throughout.
 */
using BriroTor.Ui.Screens.Account;

namespace BriroTor.Ui.Tests;

/// <summary>The account gate against the account-service stand-in, whose one account has no plan.</summary>
public sealed class AccountGateTests(AccountStandIn account) : ProgramContext(account.Address), IClassFixture<AccountStandIn>
{
    [Fact]
    public void Signed_out_the_gate_asks_for_a_sign_in_and_once_signed_in_without_a_plan_it_shows_the_no_plan_panel()
    {
        // The marker stands for the screens the gate guards.
        var gate = Render<AccountGate>(parameters => parameters.AddChildContent("<p class=\"behind\">the screens</p>"));

        gate.WaitForElement("#sign-in-email").Input(AccountStandIn.Email);
        gate.Find("#sign-in-password").Input(AccountStandIn.Password);
        Assert.Empty(gate.FindAll(".behind"));
        gate.Find(".sign-in-panel form").Submit();

        // Sign-in goes over HTTP to the service, so this waits up to ten seconds.
        gate.WaitForElement(".no-plan-panel", TimeSpan.FromSeconds(10));
        Assert.Empty(gate.FindAll(".sign-in-panel, .behind"));
    }
}
