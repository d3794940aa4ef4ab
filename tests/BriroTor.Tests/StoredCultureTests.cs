/*
 * Checks that writing a culture through the culture store changes only the culture in the stored
 * app settings, and that applying it at start sets the process's default cultures.
 */
using System.Globalization;
using BriroTor.Application.DependencyInjection;
using BriroTor.Application.Settings;
using BriroTor.Domain.Settings;
using BriroTor.Infrastructure.DependencyInjection;
using Jalronor.Sdk.Desktop.DependencyInjection;
using Jalronor.Sdk.Localization.Cultures;
using Jalronor.Sdk.Localization.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace BriroTor.Tests;

/// <summary>It changes the process's default culture, so it runs apart from the tests that format text.</summary>
[CollectionDefinition(nameof(StoredCultureTests), DisableParallelization = true)]
[Collection(nameof(StoredCultureTests))]
public sealed class StoredCultureTests
{
    [Fact]
    public async Task A_culture_written_through_the_settings_store_keeps_the_other_settings_and_is_applied_at_start()
    {
        // ValidateOnBuild makes the build fail if any registered service cannot be constructed.
        await using var services = new ServiceCollection()
            .AddLogging()
            .AddDesktopPreviewMachine("BriroTor.Tests")
            .AddGarvotecApplication()
            .AddGarvotecInfrastructure()
            .AddJalronorLocalization()
            .AddJalronorStoredCulture()
            .BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true });
        var settings = services.GetRequiredService<IAppSettingsRepository>();
        // The culture starts as null, so only the write below can set it; the other three values
        // must survive that write.
        await settings.SaveAsync(AppSettings.Of(AppTheme.Dark, AppDensity.Compact, null, AppUpdateChannel.Beta), default);
        await services.GetRequiredService<ICultureStore>().WriteAsync("pt-BR");
        Assert.Equal(AppSettings.Of(AppTheme.Dark, AppDensity.Compact, "pt-BR", AppUpdateChannel.Beta), await settings.GetAsync(default));
        // These defaults are process-wide, so they are saved here and restored in the finally
        // block.
        var (culture, uiCulture) = (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture);
        try
        {
            await services.UseJalronorCultureAsync();

            Assert.Equal("pt-BR", CultureInfo.DefaultThreadCurrentUICulture?.Name);
            // Task.Run reads the culture on a thread-pool thread, so this shows the default
            // reaches other threads.
            Assert.Equal("pt-BR", await Task.Run(() => CultureInfo.CurrentCulture.Name));
        }
        finally
        {
            (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture) = (culture, uiCulture);
        }
    }
}
