/*
 * Runs the application over its real file stores and secret store through InfrastructureHost, and
 * checks what ends up on disk and in the store. xUnit creates a host for each test and calls
 * Dispose after it. SavedAsync saves a SASL connection with a user name and password, so each test
 * has a secret to follow. Results are checked both through the dispatcher's views and by reading
 * the files directly.
 */
using System.Text;
using BriroTor.Application.Connections;
using BriroTor.Application.Layout;
using BriroTor.Application.Sessions;
using BriroTor.Application.Settings;
using BriroTor.Contracts.Connections;
using BriroTor.Contracts.Layout;
using BriroTor.Contracts.Sessions;
using BriroTor.Contracts.Settings;
using BriroTor.Domain.Connections;
using BriroTor.Infrastructure.Connections;
using BriroTor.Infrastructure.Kafka;

namespace BriroTor.Tests;

public sealed class InfrastructureTests : IDisposable
{
    private readonly InfrastructureHost _app = new();

    public void Dispose() => _app.Dispose();

    /// <summary>
    /// Id!.Value throws if the save is refused, so a setup failure surfaces here.
    /// </summary>
    private async Task<Guid> SavedAsync(string name) =>
        (await _app.Dispatcher.SendAsync(new SaveNewConnection(
            name, "localhost:9092", ConnectionProtocol.SaslPlaintext, ConnectionMechanism.Plain, "alice", "s3cret"))).Id!.Value;

    private Task<SavedConnections> ListedAsync() => _app.Dispatcher.QueryAsync(new ListSavedConnections());

    /// <summary>
    /// Reads the raw file text, so assertions can show that a secret never reaches the connections
    /// file.
    /// </summary>
    private string ConnectionsFileText() => File.ReadAllText(Path.Combine(_app.Folder, ConnectionsFile.FileName));

    [Fact]
    public async Task Connections_are_saved_edited_copied_starred_and_removed_in_the_file_their_secrets_in_the_store()
    {
        var id = await SavedAsync("prod");

        // The blank name is refused, and the null password means the edit brings no new secret.
        var empty = await _app.Dispatcher.SendAsync(new EditConnection(
            id, " ", "localhost:9092", ConnectionProtocol.SaslPlaintext, ConnectionMechanism.Plain, "alice", null));
        // The copy is made before the original is starred, which is why the expected favorites are
        // true for the original and false for the copy.
        var copy = await _app.Dispatcher.SendAsync(new DuplicateConnection(id));
        await _app.Dispatcher.SendAsync(new SetConnectionFavorite(id, true));

        Assert.Contains(empty.Refusals, refusal => refusal.Reason == ConnectionRefusalReason.NameRequired);
        // The password is read from the secret store under the key derived from the connection id,
        // while the connections file must not contain it.
        Assert.Equal("s3cret", await _app.Secrets.ReadAsync(ConnectionSecrets.PasswordOf(new ConnectionId(id)), default));
        Assert.DoesNotContain("s3cret", ConnectionsFileText());
        var listed = (await ListedAsync()).Connections;
        Assert.Equal(["prod", "prod (copy)"], listed.Select(connection => connection.Name));
        Assert.Equal([true, false], listed.Select(connection => connection.Favorite));
        // The copy reports a password too, so duplicating gives the new connection a secret of its
        // own.
        Assert.All(listed, connection => Assert.True(connection.HasPassword));

        await _app.Dispatcher.SendAsync(new RemoveConnection(id));

        Assert.Equal(copy.Copy!.Id, Assert.Single((await ListedAsync()).Connections).Id);
        // Removing the original deletes its password from the store, and only the copy is still
        // listed.
        Assert.Null(await _app.Secrets.ReadAsync(ConnectionSecrets.PasswordOf(new ConnectionId(id)), default));
    }

    [Fact]
    public async Task Folders_are_moved_into_renamed_and_dissolved_in_the_file()
    {
        var prod = await SavedAsync("prod");
        var test = await SavedAsync("test");

        await _app.Dispatcher.SendAsync(new MoveConnectionToFolder(prod, "Ops"));
        await _app.Dispatcher.SendAsync(new MoveConnectionToFolder(test, "Ops"));
        // Renaming moves both members of Ops to Dev. Dissolving Dev then leaves the listed
        // connections with no folder.
        await _app.Dispatcher.SendAsync(new RenameFolder("Ops", "Dev"));
        Assert.All((await ListedAsync()).Connections, connection => Assert.Equal("Dev", connection.Folder));

        await _app.Dispatcher.SendAsync(new DissolveFolder("Dev"));
        Assert.All((await ListedAsync()).Connections, connection => Assert.Null(connection.Folder));
    }

    [Fact]
    public async Task An_export_imports_back_as_a_renamed_arrival_that_asks_for_its_secrets_again()
    {
        var id = await SavedAsync("prod");

        // The export returns the path of the file it wrote, and that file is read back from there.
        var exported = await _app.Dispatcher.SendAsync(new ExportConnections([id]));
        var reading = await _app.Dispatcher.QueryAsync(new ReadConnectionsFile(exported.Path!));
        var candidate = Assert.Single(reading.Connections);
        var imported = await _app.Dispatcher.SendAsync(new ImportConnections(exported.Path!, [candidate]));

        Assert.DoesNotContain("s3cret", File.ReadAllText(exported.Path!));
        // The exported connection comes back as "prod (2)" because "prod" is still saved.
        Assert.Equal("prod (2)", candidate.Name);
        var arrived = (await ListedAsync()).Connections.Single(connection => connection.Id == Assert.Single(imported.Imported));
        // The export left the password out, as the file text shows. The imported connection
        // therefore has none and lists Password among its missing secrets.
        Assert.Equal(("prod (2)", "localhost:9092", false), (arrived.Name, arrived.Servers, arrived.HasPassword));
        Assert.Equal([ConnectionField.Password], arrived.MissingSecrets);
    }

    [Fact]
    public async Task Other_programs_files_import_with_their_secrets_and_warnings()
    {
        var properties = Path.Combine(_app.Folder, "client.properties");
        // In this properties file the trailing backslash continues sasl.jaas.config onto the next
        // line.
        await File.WriteAllTextAsync(properties, """
            bootstrap.servers=broker:9093
            security.protocol=SASL_PLAINTEXT
            sasl.mechanism=SCRAM-SHA-512
            sasl.jaas.config=org.apache.kafka.common.security.scram.ScramLoginModule required \
                username="alice" password="pa\\"ss";
            """);
        var kaf = Path.Combine(_app.Folder, "config");
        // A kaf configuration with one cluster, two brokers and a schema registry URL.
        await File.WriteAllTextAsync(kaf, """
            clusters:
            - name: local
              brokers: [localhost:9092, localhost:9094]
              schema-registry-url: http://localhost:8081
            """);

        var fromProperties = await _app.Dispatcher.QueryAsync(new ReadConnectionsFile(properties, ConnectionsFileKind.ClientProperties));
        var fromKaf = await _app.Dispatcher.QueryAsync(new ReadConnectionsFile(kaf, ConnectionsFileKind.Kaf));
        // Only the properties reading is imported, so only its password is stored. The kaf file is
        // just read.
        var imported = await _app.Dispatcher.SendAsync(new ImportConnections(properties, fromProperties.Connections, ConnectionsFileKind.ClientProperties));

        var client = Assert.Single(fromProperties.Connections);
        // The file itself holds no name, and the candidate is named client, after
        // client.properties. SASL_PLAINTEXT maps to SaslPlaintext.
        Assert.Equal(("client", ConnectionProtocol.SaslPlaintext), (client.Name, client.Protocol));
        // The file's pa\\"ss is unescaped twice: the properties format turns \\ into \, and the
        // JAAS quoting then turns \" into ", giving pa"ss.
        Assert.Equal("pa\"ss", await _app.Secrets.ReadAsync(ConnectionSecrets.PasswordOf(new ConnectionId(Assert.Single(imported.Imported))), default));
        var local = Assert.Single(fromKaf.Connections);
        // The broker list is joined with ", ". The schema registry URL is not carried over and
        // shows up as the candidate's only warning.
        Assert.Equal(("local", "localhost:9092, localhost:9094"), (local.Name, local.Servers));
        Assert.Equal([ImportWarningKind.SchemaRegistryNotImported], local.Warnings.Select(warning => warning.Kind));
    }

    [Fact]
    public async Task Settings_a_session_and_a_dialog_size_read_back_from_their_files()
    {
        var id = await SavedAsync("prod");
        var session = new ConnectionSessionView
        {
            ToolWindowOpen = true,
            Tabs = [new SessionTabView { Kind = SessionTabKind.Topic, Topic = "orders", Section = SessionSection.Partitions }],
            Selected = 0,
        };

        await _app.Dispatcher.SendAsync(new SaveAppSettings(new SettingsView { Theme = ThemePreference.Dark, Culture = "de-DE" }));
        await _app.Dispatcher.SendAsync(new SaveConnectionSession(id, session));
        await _app.Dispatcher.SendAsync(new SaveDialogSize("connection", new DialogSizeView { Width = 640, Height = 480 }));

        // The settings are read through the repository rather than the dispatcher, so the check
        // sees the stored domain values, with Dark as AppTheme.Dark.
        var settings = await _app.Get<IAppSettingsRepository>().GetAsync(default);
        Assert.Equal((BriroTor.Domain.Settings.AppTheme.Dark, "de-DE"), (settings.Theme, settings.Culture));
        var read = await _app.Dispatcher.QueryAsync(new GetConnectionSession(id));
        Assert.Equal(("orders", SessionSection.Partitions, 0), (read.Tabs.Single().Topic, read.Tabs.Single().Section, read.Selected));
        Assert.Equal(new DialogSizeView { Width = 640, Height = 480 }, await _app.Dispatcher.QueryAsync(new GetDialogSize("connection")));
        // The session is kept in its own sessions.json in the data folder.
        Assert.True(File.Exists(Path.Combine(_app.Folder, "sessions.json")));
    }

    [Fact]
    public async Task An_unreadable_connections_file_is_moved_aside_once_and_said_where()
    {
        // CreateDirectory does nothing if the folder already exists, so the bad file can be
        // written whether or not the folder was created yet.
        Directory.CreateDirectory(_app.Folder);
        await File.WriteAllTextAsync(Path.Combine(_app.Folder, ConnectionsFile.FileName), "{ not json");

        // The first listing moves the unreadable file aside, reports where, and lists nothing. The
        // second finds no file, so it reports no move.
        var first = await ListedAsync();
        var second = await ListedAsync();

        Assert.Empty(first.Connections);
        // The moved file keeps its content unchanged.
        Assert.Equal("{ not json", await File.ReadAllTextAsync(first.UnreadableFileMovedTo!));
        Assert.False(File.Exists(Path.Combine(_app.Folder, ConnectionsFile.FileName)));
        Assert.Null(second.UnreadableFileMovedTo);
    }

    [Fact]
    public void The_msk_token_is_a_presigned_connect_url_signed_with_the_environments_credentials()
    {
        // These are process-wide environment variables, which the token source reads as its
        // credentials.
        Environment.SetEnvironmentVariable("AWS_ACCESS_KEY_ID", "AKIDEXAMPLE");
        Environment.SetEnvironmentVariable("AWS_SECRET_ACCESS_KEY", "wJalrXUtnFEMI/K7MDENG+bPxRfiCYEXAMPLEKEY");

        var token = new AwsMskTokenSource().Generate(new AwsIamSettings { Region = "eu-west-1" });

        // The token is base64url: - and _ are mapped back to + and /, and = pads it to a multiple
        // of four. For example, a 10-character token pads to (10+3)/4*4 = 12 characters.
        var url = Encoding.UTF8.GetString(Convert.FromBase64String(
            token.Value.Replace('-', '+').Replace('_', '/').PadRight((token.Value.Length + 3) / 4 * 4, '=')));
        Assert.StartsWith("https://kafka.eu-west-1.amazonaws.com/?Action=kafka-cluster%3AConnect", url);
        Assert.Contains("X-Amz-Credential=AKIDEXAMPLE%2F", url);
        Assert.Contains("%2Feu-west-1%2Fkafka-cluster%2Faws4_request", url);
        // A presigned AWS Signature Version 4 URL carries its HMAC-SHA256 signature as 64 hex
        // digits.
        Assert.Matches("X-Amz-Signature=[0-9a-f]{64}", url);
        // The token should expire about 15 minutes from now, and the one-minute margin on each
        // side allows for time that passes during the test.
        Assert.InRange(token.ExpiresAt - DateTimeOffset.UtcNow, TimeSpan.FromMinutes(14), TimeSpan.FromMinutes(16));
    }
}
