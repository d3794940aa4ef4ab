/*
 * Exercises the naming and organising rules for connections through the dispatcher, over AppHost's
 * in-memory stores. xUnit builds a new instance for each test, so each test starts with an empty
 * repository. SavedAsync is the shared setup step: it saves a valid plaintext connection and
 * returns its id.
 */
using BriroTor.Application.Connections;
using BriroTor.Contracts.Connections;

namespace BriroTor.Tests;

public sealed class ConnectionTests
{
    private readonly AppHost _app = new();

    private async Task<Guid> SavedAsync(string name)
    {
        var saved = await _app.Dispatcher.SendAsync(new SaveNewConnection(name, "localhost:9092", ConnectionProtocol.Plaintext, null, "", ""));
        // A refused save has no id. Throwing with the refusals joined makes a setup failure show
        // its reasons instead of failing later on a null.
        return saved.Id ?? throw new InvalidOperationException(string.Join(", ", saved.Refusals));
    }

    [Fact]
    public async Task A_saved_connection_is_listed_and_an_invalid_or_taken_one_is_refused_field_by_field()
    {
        var id = await SavedAsync("prod");

        var listed = await _app.Dispatcher.QueryAsync(new ListSavedConnections());
        // A blank name and empty servers yield one refusal per field in the same answer, so the
        // user sees both at once.
        var empty = await _app.Dispatcher.SendAsync(new SaveNewConnection(" ", "", ConnectionProtocol.Plaintext, null, "", ""));
        // "PROD" clashes with the saved "prod", so a taken name is found without regard to case,
        // and it is the only refusal for otherwise valid fields.
        var taken = await _app.Dispatcher.SendAsync(new SaveNewConnection("PROD", "localhost:9092", ConnectionProtocol.Plaintext, null, "", ""));

        Assert.Equal(id, Assert.Single(listed.Connections).Id);
        Assert.Null(empty.Id);
        Assert.Contains(new ConnectionRefusal { Field = ConnectionField.Name, Reason = ConnectionRefusalReason.NameRequired }, empty.Refusals);
        Assert.Contains(new ConnectionRefusal { Field = ConnectionField.Servers, Reason = ConnectionRefusalReason.ServersRequired }, empty.Refusals);
        Assert.Equal([new ConnectionRefusal { Field = ConnectionField.Name, Reason = ConnectionRefusalReason.NameTaken }], taken.Refusals);
    }

    [Fact]
    public async Task A_copy_is_named_after_the_first_copy_number_still_free()
    {
        var id = await SavedAsync("prod");

        // The first copy takes "prod (copy)". Since that name is then taken, the second copy gets
        // the next free number, 2.
        var first = await _app.Dispatcher.SendAsync(new DuplicateConnection(id));
        var second = await _app.Dispatcher.SendAsync(new DuplicateConnection(id));
        // An id that was never saved yields the ConnectionGone refusal rather than an exception.
        var gone = await _app.Dispatcher.SendAsync(new DuplicateConnection(Guid.NewGuid()));

        Assert.Equal("prod (copy)", first.Copy?.Name);
        Assert.Equal("prod (copy 2)", second.Copy?.Name);
        Assert.Equal(ConnectionRefusalReason.ConnectionGone, gone.Refusal);
    }

    [Fact]
    public async Task Arrivals_that_clash_are_numbered_from_two_and_against_each_other()
    {
        await SavedAsync("prod");
        // Reading the repository directly yields the stored connection itself, id included, so
        // both arrivals clash with it.
        var saved = (await _app.Connections.ListAsync(default)).Connections.Single();
        _app.Exchange.Held.AddRange([new ExchangedConnection { Connection = saved }, new ExchangedConnection { Connection = saved }]);

        var reading = await _app.Dispatcher.QueryAsync(new ReadConnectionsFile("shared.json"));

        // The first arrival clashes with the saved "prod" and takes (2). The second clashes with
        // "prod" and also with that first arrival, so it takes (3). Both are marked as renamed.
        Assert.Equal(["prod (2)", "prod (3)"], reading.Connections.Select(candidate => candidate.Name));
        Assert.All(reading.Connections, candidate => Assert.True(candidate.Renamed));
    }

    [Fact]
    public async Task Organising_refuses_a_bad_folder_a_taken_folder_and_a_gone_connection()
    {
        var prod = await SavedAsync("prod");
        var test = await SavedAsync("test");
        // The folders Ops and Dev both exist before any refusal is tried.
        await _app.Dispatcher.SendAsync(new MoveConnectionToFolder(prod, "Ops"));
        await _app.Dispatcher.SendAsync(new MoveConnectionToFolder(test, "Dev"));

        Assert.Equal(OrganizeRefusalReason.FolderHasSlash, (await _app.Dispatcher.SendAsync(new MoveConnectionToFolder(prod, "a/b"))).Refusal);
        Assert.Equal(OrganizeRefusalReason.FolderRequired, (await _app.Dispatcher.SendAsync(new RenameFolder("Ops", "  "))).Refusal);
        // "dev" counts as taken by "Dev", so folder names are compared without regard to case.
        Assert.Equal(OrganizeRefusalReason.FolderTaken, (await _app.Dispatcher.SendAsync(new RenameFolder("Ops", "dev"))).Refusal);
        Assert.Equal(OrganizeRefusalReason.ConnectionGone, (await _app.Dispatcher.SendAsync(new MoveConnectionToFolder(Guid.NewGuid(), "Ops"))).Refusal);
        // Moving into "ops" is accepted, and the connection joins the existing folder under its
        // stored spelling. The listing below shows Ops for both connections, so prod also stayed
        // in Ops after the refused moves.
        Assert.Null((await _app.Dispatcher.SendAsync(new MoveConnectionToFolder(test, "ops"))).Refusal);
        Assert.All((await _app.Dispatcher.QueryAsync(new ListSavedConnections())).Connections, connection => Assert.Equal("Ops", connection.Folder));
    }
}
