/*
 * Runs a real MAUI app on its own thread for the whole test class, and resolves the services
 * AddDesktopMauiMachine registered from that app's platform application. Host sets a temporary
 * home through an environment variable before starting UIApplication.Main. It then blocks until
 * the app creates its window, since IPlatformApplication.Current is read by every Get. Disposing
 * quits the app on its dispatcher, joins the thread and deletes the home. The file tests set
 * environment variables just before each dialog call to decide what the dialog returns.
 */
using Jalronor.Sdk.Desktop.Files;
using Jalronor.Sdk.Desktop.Links;
using Jalronor.Sdk.Desktop.Maui.DependencyInjection;
using Jalronor.Sdk.Desktop.Maui.Storage;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;
using UIKit;

namespace Jalronor.Sdk.Tests;

/// <summary>
/// The MAUI machine as AddDesktopMauiMachine registers it, in an app the Mac Catalyst stand-in runs.
/// </summary>
public sealed class DesktopMauiMachineTests(DesktopMauiMachineTests.Host host) : IClassFixture<DesktopMauiMachineTests.Host>
{
    [Fact]
    public async Task Secrets_are_kept_in_the_secure_storage_until_deleted()
    {
        // Write, read and delete use the same key; after deletion, a read returns null rather than
        // throwing.
        var secrets = host.Get<ISecretStore>();
        await secrets.WriteAsync("brirotor.session", "token", CancellationToken.None);
        Assert.Equal("token", await secrets.ReadAsync("brirotor.session", CancellationToken.None));

        await secrets.DeleteAsync("brirotor.session", CancellationToken.None);
        Assert.Null(await secrets.ReadAsync("brirotor.session", CancellationToken.None));
    }

    [Fact]
    public void The_data_folder_nests_the_package_under_Application_Support()
    {
        var folder = host.Get<IAppDataFolder>().Path;

        // The expected path is the app data directory, then "Application Support", then the
        // package name, and the folder already exists once resolved.
        Assert.Equal(Path.Combine(FileSystem.Current.AppDataDirectory, "Application Support", AppInfo.Current.PackageName), folder);
        Assert.True(Directory.Exists(folder));
        // A value outside the enum is refused at registration with ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(() => new ServiceCollection().AddDesktopMauiMachine((MacCatalystAppDataFolder)7));
    }

    [Fact]
    public async Task A_link_the_system_opens_nothing_for_throws()
    {
        var links = host.Get<IExternalLinks>();
        // An absolute https link opens without error, while a relative one throws
        // InvalidOperationException.
        await links.OpenAsync(new Uri("https://account.example.test/plans"));

        await Assert.ThrowsAsync<InvalidOperationException>(() => links.OpenAsync(new Uri("plans", UriKind.Relative)));
    }

    [Fact]
    public async Task A_picked_file_of_another_kind_counts_as_cancelled()
    {
        var dialogs = host.Get<IFileDialogs>();
        FileKind[] certificates = [new FileKind("certificates", ".pem", ".crt")];

        // The picked file is set before each call; a .pem file matches the certificate kind and
        // comes back as its path.
        Environment.SetEnvironmentVariable("MACCATALYST_PICKED_FILE", Path.Combine(host.Home, "ca.pem"));
        Assert.Equal(Path.Combine(host.Home, "ca.pem"), await dialogs.OpenAsync(certificates));

        Environment.SetEnvironmentVariable("MACCATALYST_PICKED_FILE", Path.Combine(host.Home, "ca.txt"));
        // A .txt file matches neither .pem nor .crt, so the result is null, the same as a
        // cancelled pick.
        Assert.Null(await dialogs.OpenAsync(certificates));
    }

    [Fact]
    public async Task A_save_lands_where_the_user_chose_and_leaves_no_copy_behind()
    {
        var dialogs = host.Get<IFileDialogs>();
        var chosen = Path.Combine(host.Home, "Exports");
        // Writes the two bytes of an empty JSON object into the stream the save dialog hands over.
        Func<Stream, CancellationToken, Task> write = (stream, token) => stream.WriteAsync("{}"u8.ToArray(), token).AsTask();

        Environment.SetEnvironmentVariable("MAUI_TOOLKIT_SAVE_FOLDER", chosen);
        var saved = await dialogs.SaveAsync("connections.json", write, CancellationToken.None);
        Assert.Equal(Path.Combine(chosen, "connections.json"), saved);
        Assert.Equal("{}", File.ReadAllText(saved!));
        // The "saving" folder under the cache directory is empty after a successful save, so no
        // staged copy is left there.
        Assert.Empty(Directory.EnumerateFileSystemEntries(Path.Combine(FileSystem.Current.CacheDirectory, "saving")));

        Environment.SetEnvironmentVariable("MAUI_TOOLKIT_SAVE_FOLDER", null);
        // With no save folder set, the save returns null.
        Assert.Null(await dialogs.SaveAsync("connections.json", write, CancellationToken.None));
    }

    /// <summary>
    /// Runs the app on its own main thread until the tests of the class end.
    /// </summary>
    public sealed class Host : IDisposable
    {
        private readonly Thread _main;

        public Host()
        {
            Home = Directory.CreateTempSubdirectory("maui-machine-").FullName;
            Environment.SetEnvironmentVariable("MACCATALYST_HOME", Home);
            // UIApplication.Main blocks until the app quits, so it runs on its own thread and the
            // constructor returns once the window signal arrives.
            _main = new Thread(() => UIApplication.Main([], null, typeof(MachineDelegate)));
            _main.Start();
            // Waits at most 30 seconds for CreateWindow to set the event.
            MachineApp.Opened.Wait(TimeSpan.FromSeconds(30));
        }

        public string Home { get; }

        /// <summary>
        /// Reads IPlatformApplication.Current on every call, so it needs the app that the
        /// constructor started.
        /// </summary>
        public T Get<T>() where T : notnull => IPlatformApplication.Current!.Services.GetRequiredService<T>();

        public void Dispose()
        {
            var app = (Microsoft.Maui.Controls.Application)IPlatformApplication.Current!.Application;
            // Quit is dispatched onto the app's own thread. Join then waits for UIApplication.Main
            // to return before the home folder is deleted.
            app.Dispatcher.Dispatch(app.Quit);
            _main.Join();
            Directory.Delete(Home, recursive: true);
        }
    }

    public sealed class MachineDelegate : MauiUIApplicationDelegate
    {
        protected override MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<MachineApp>();
            // Chooses the Application Support layout, which is the one the data folder test
            // expects.
            builder.Services.AddDesktopMauiMachine(MacCatalystAppDataFolder.ApplicationSupport);
            return builder.Build();
        }
    }

    public sealed class MachineApp : Microsoft.Maui.Controls.Application
    {
        /// <summary>
        /// Static so that the host can wait on it before any app instance exists; CreateWindow sets
        /// it.
        /// </summary>
        public static readonly ManualResetEventSlim Opened = new();

        protected override Window CreateWindow(IActivationState? activationState)
        {
            Opened.Set();
            return new Window(new ContentPage());
        }
    }
}
