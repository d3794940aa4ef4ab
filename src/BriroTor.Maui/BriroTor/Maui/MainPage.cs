/*
 * Hosts the Blazor UI in a native page: the web view loads wwwroot/index.html and mounts the UI's
 * App component into the #app element.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Controls;

namespace BriroTor.Maui;

public sealed class MainPage : ContentPage
{
    public MainPage()
    {
        var web = new BlazorWebView { HostPage = "wwwroot/index.html" };
        // The selector is a CSS selector resolved inside the host page.
        web.RootComponents.Add(
            new RootComponent { Selector = "#app", ComponentType = typeof(Ui.App) });
        // The screens' PageTitle reaches the page's title through the head outlet.
        web.RootComponents.Add(
            new RootComponent { Selector = "head::after", ComponentType = typeof(HeadOutlet) });

        Content = web;
    }
}
