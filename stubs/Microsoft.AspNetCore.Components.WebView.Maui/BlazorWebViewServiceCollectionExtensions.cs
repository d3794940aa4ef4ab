// Stands in for Microsoft.AspNetCore.Components.WebView.Maui's AddMauiBlazorWebView: the services a BlazorWebView needs.
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

public static class BlazorWebViewServiceCollectionExtensions
{
    public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);
        return services.AddBlazorWebView();
    }
}
