using System.Collections.Generic;
using System.Linq;
using BriroTor.Ui.Components.Shell;

namespace BriroTor.Ui.Screens.Welcome;

public sealed partial class ConnectionDialog
{
    /// <summary>
    /// The general, security and SSH tabs, each pointing at its panel. A tab is marked invalid
    /// while any field refused by the backend sits on it, so a fault on a hidden tab is still seen.
    /// </summary>
    private IReadOnlyList<HeaderTabItem> Tabs =>
    [
        TabItem(GeneralTab, Text["Connection_General"].Value),
        TabItem(SecurityTab, Text["Connection_Security"].Value),
        TabItem(SshTab, Text["Connection_Ssh"].Value),
    ];

    private HeaderTabItem TabItem(string tab, string text) => new()
    {
        Key = tab,
        Text = text,
        Controls = IdOf(tab),
        Invalid = _refused.Keys.Any(field => TabOf(field) == tab),
    };
}
