/*
 * Registers the MAUI-backed desktop services for the machine host in one call. The app data
 * folder, secret store, external links and file dialogs are added as singletons, each bound to a
 * MAUI or CommunityToolkit platform default. The secret store receives the secure storage
 * registered here. The machine IO services are added last, and the same collection is returned so
 * calls can be chained.
 */
using System;
using Jalronor.Sdk.Desktop.DependencyInjection;
using Jalronor.Sdk.Desktop.Files;
using Jalronor.Sdk.Desktop.Links;
using Jalronor.Sdk.Desktop.Maui.Files;
using Jalronor.Sdk.Desktop.Maui.Links;
using Jalronor.Sdk.Desktop.Maui.Storage;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace Jalronor.Sdk.Desktop.Maui.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddDesktopMauiMachine(this IServiceCollection services, MacCatalystAppDataFolder onMacCatalyst = MacCatalystAppDataFolder.AsGiven)
    {
        ArgumentNullException.ThrowIfNull(services);
        // Rejects undefined values such as (MacCatalystAppDataFolder)5 before anything is
        // registered, so a throw leaves the collection unchanged.
        if (!Enum.IsDefined(onMacCatalyst))
            throw new ArgumentOutOfRangeException(nameof(onMacCatalyst), onMacCatalyst, "Not a folder of data of macOS.");

        services.AddDesktopHostKind(DesktopHostKind.Machine);
        // Registered as ISecureStorage, which is the constructor dependency of MauiSecretStore
        // below.
        services.AddSingleton(SecureStorage.Default);
        // A factory is used because the container cannot supply the enum argument, and the folder
        // is created when this service is first resolved.
        services.AddSingleton<IAppDataFolder>(_ => new MauiAppDataFolder(onMacCatalyst));
        services.AddSingleton<ISecretStore, MauiSecretStore>();
        services.AddSingleton<IExternalLinks, MauiExternalLinks>();
        services.AddSingleton<IFileDialogs>(_ => new MauiFileDialogs(FilePicker.Default, CommunityToolkit.Maui.Storage.FileSaver.Default));
        services.AddDesktopMachineIo();
        return services;
    }
}
