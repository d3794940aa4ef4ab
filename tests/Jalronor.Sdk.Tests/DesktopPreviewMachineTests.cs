/*
 * Builds a preview machine with scope validation. It checks that the secret store keeps the second
 * of two writes and forgets the key on delete, and that the machine reports the preview host kind.
 * It also checks that the data folder exists while the provider lives and is gone once the
 * provider is disposed.
 */
using Jalronor.Sdk.Desktop;
using Jalronor.Sdk.Desktop.DependencyInjection;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Tests;

public sealed class DesktopPreviewMachineTests
{
    [Fact]
    public async Task A_preview_machine_keeps_secrets_and_a_data_folder_it_removes_when_it_ends()
    {
        string folder;
        using (var services = new ServiceCollection().AddDesktopPreviewMachine("BriroTor").BuildServiceProvider(validateScopes: true))
        {
            var secrets = services.GetRequiredService<ISecretStore>();
            await secrets.WriteAsync("brirotor.session", "first", CancellationToken.None);
            await secrets.WriteAsync("brirotor.session", "second", CancellationToken.None);
            Assert.Equal("second", await secrets.ReadAsync("brirotor.session", CancellationToken.None));
            await secrets.DeleteAsync("brirotor.session", CancellationToken.None);
            Assert.Null(await secrets.ReadAsync("brirotor.session", CancellationToken.None));

            Assert.Equal(DesktopHostKind.Preview, services.GetRequiredService<DesktopHostKind>());
            folder = services.GetRequiredService<IAppDataFolder>().Path;
            Assert.True(Directory.Exists(folder));
        }

        // Checked after the using block, since disposing the provider removes the folder.
        Assert.False(Directory.Exists(folder));
    }
}
