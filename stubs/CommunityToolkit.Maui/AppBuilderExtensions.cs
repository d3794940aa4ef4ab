// Stands in for CommunityToolkit.Maui's AppBuilderExtensions: registers the toolkit's services with the MAUI app.
using CommunityToolkit.Maui.Storage;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    /// <summary>
    /// Registers the toolkit's file saver, so it can be had from the container as well as from
    /// FileSaver.Default.
    /// </summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
    {
        ArgumentNullException.ThrowIfNull(builder);
        builder.Services.TryAddSingleton(FileSaver.Default);
        return builder;
    }
}
