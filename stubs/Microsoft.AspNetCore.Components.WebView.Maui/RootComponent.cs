// Stands in for Microsoft.AspNetCore.Components.WebView.Maui.RootComponent: a component the web view renders at a selector of its host page.
namespace Microsoft.AspNetCore.Components.WebView.Maui;

public class RootComponent
{
    /// <summary>
    /// The CSS selector of the host page's element the component renders into.
    /// </summary>
    public string? Selector { get; set; }

    public Type? ComponentType { get; set; }
}
