using System.Globalization;
using Jalronor.Sdk.Localization.Cultures;
using Jalronor.Sdk.Localization.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Tests;

public sealed class StoredCultureTests
{
    [Fact]
    public async Task A_culture_written_through_the_store_is_applied_at_start()
    {
        var services = new ServiceCollection()
            .AddSingleton<ICultureStore, KeptCulture>()
            .AddJalronorStoredCulture()
            .BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true });
        await services.GetRequiredService<ICultureStore>().WriteAsync("pt-BR");
        var (culture, uiCulture) = (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture);
        try
        {
            await services.UseJalronorCultureAsync();

            Assert.Equal("pt-BR", CultureInfo.DefaultThreadCurrentUICulture?.Name);
            Assert.Equal("pt-BR", await Task.Run(() => CultureInfo.CurrentCulture.Name));
        }
        finally
        {
            (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture) = (culture, uiCulture);
        }
    }

    private sealed class KeptCulture : ICultureStore
    {
        private string? _culture;

        public ValueTask<string?> ReadAsync(CancellationToken cancellationToken = default) => ValueTask.FromResult(_culture);

        public ValueTask WriteAsync(string culture, CancellationToken cancellationToken = default)
        {
            _culture = culture;
            return ValueTask.CompletedTask;
        }
    }
}
