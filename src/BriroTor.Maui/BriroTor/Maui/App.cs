using BriroTor.Ui.Screens.Welcome;
using Microsoft.Extensions.Localization;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace BriroTor.Maui;

public sealed class App : Microsoft.Maui.Controls.Application
{
    private readonly IStringLocalizer<WelcomeScreen> welcomeTexts;

    // Desktop sizes, measured in logical points.
    private static readonly Size TheOpening = new(1280, 800);
    private static readonly Size TheSmallest = new(1024, 640);

    /// <summary>
    /// The container builds this, so the localizer comes from the registered localization services.
    /// </summary>
    public App(IStringLocalizer<WelcomeScreen> texts)
    {
        welcomeTexts = texts;
    }

    /// <summary>
    /// The app's one window opens at the desktop size and does not shrink below the smallest.
    /// </summary>
    protected override Window CreateWindow(IActivationState? activationState) =>
        new(new MainPage())
        {
            Title = welcomeTexts["Welcome_Title"],
            Width = TheOpening.Width,
            Height = TheOpening.Height,
            MinimumWidth = TheSmallest.Width,
            MinimumHeight = TheSmallest.Height,
        };
}
