/*
 * Hands the platform's application delegate the MAUI app that MauiProgram.CreateMauiApp builds.
 */
using Foundation;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;

namespace BriroTor.Maui;

[Register("AppDelegate")]
public class AppDelegate : MauiUIApplicationDelegate
{
    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
