/*
 * Drives the cluster screen against the shared broker fixture. The fixture's own dispatcher and
 * open connection create topics, produce and read messages outside the screen. The screen runs on
 * ProgramContext's services with a newly saved connection to the same brokers. Each test uses its
 * own topic names because the cluster is shared across the class. Clicks and searches that must
 * see one render happen inside InvokeAsync, and results are awaited with WaitForAssertion up to
 * Wait.
 */
using BriroTor.Application.Connections;
using BriroTor.Application.Messages;
using BriroTor.Application.Topics;
using BriroTor.Contracts.Connections;
using BriroTor.Contracts.Messages;
using BriroTor.Tests;
using BriroTor.Ui.Screens.Cluster;

namespace BriroTor.Ui.Tests;

/// <summary>
/// The cluster screen on a connection to the Kafka broker stand-in: the explorer's topics, a topic's tab and its
/// sections, a message produced through the produce dialog, and a topic copied through the rename dialog.
/// </summary>
public sealed class ClusterScreenTests(StandInCluster kafka) : ProgramContext, IClassFixture<StandInCluster>
{
    [Fact]
    public async Task Opening_a_connection_shows_its_topics_in_the_explorer()
    {
        await CreateAsync("explored");

        var screen = await OpenAsync();

        screen.WaitForAssertion(() => Assert.Contains(screen.FindAll(".tree-node-text"), node => node.TextContent == "explored"), Wait);
    }

    [Fact]
    public async Task A_topic_tab_shows_its_messages_partitions_and_configuration()
    {
        await CreateAsync("tabbed");
        // Produced through the fixture, so the tab must show a message it did not write.
        await kafka.Dispatcher.SendAsync(new ProduceMessage(kafka.Connection, "tabbed", 2, 1, "k", "first words"));
        var screen = await OpenAsync();

        var tab = await OpenTopicAsync(screen, "tabbed");

        screen.WaitForAssertion(() => Assert.Contains("first words", tab().TextContent), Wait);
        await SectionAsync(screen, "Partitions");
        // One row is taken off the count, leaving two partition rows for the two partitions
        // created.
        screen.WaitForAssertion(() => Assert.Equal(2, tab().QuerySelectorAll(".topic-tab-panel:not([hidden]) [role=row]").Length - 1), Wait);
        await SectionAsync(screen, "Configuration");
        screen.WaitForAssertion(() => Assert.Contains("cleanup.policy", tab().QuerySelector(".topic-tab-panel:not([hidden])")!.TextContent), Wait);
    }

    [Fact]
    public async Task A_message_produced_through_the_produce_dialog_is_written_to_the_topic()
    {
        await CreateAsync("produced");
        var screen = await OpenAsync();
        var tab = await OpenTopicAsync(screen, "produced");

        screen.WaitForElement(".topic-tab:not([hidden]) .toolbar", Wait);
        // The button is found and clicked in one renderer turn, so a re-render cannot replace it
        // in between.
        await screen.InvokeAsync(() => tab().QuerySelectorAll("button").First(button => button.TextContent.Contains("Produce")).Click());
        screen.WaitForElement("section.dialog textarea").Input("{\"said\": \"hello\"}");
        screen.Find("section.dialog form").Submit();

        screen.WaitForAssertion(() => Assert.Empty(screen.FindAll("section.dialog")), Wait);
        // Read back through the fixture's connection from the earliest offset, so this checks the
        // broker, not the screen.
        var read = await kafka.Dispatcher.QueryAsync(new ReadMessages(kafka.Connection, "produced", null, ReadFrom.Earliest, ""));
        Assert.Equal("{\"said\": \"hello\"}", Assert.Single(read.Messages).Value.Summary);
        screen.WaitForAssertion(() => Assert.Contains("hello", tab().TextContent), Wait);
    }

    [Fact]
    public async Task A_topic_copied_through_the_rename_dialog_is_listed_beside_its_source()
    {
        await CreateAsync("renamed");
        var screen = await OpenAsync();
        screen.WaitForAssertion(() => Assert.Contains(screen.FindAll(".tree-node-text"), node => node.TextContent == "renamed"), Wait);

        // Opens the node's context menu first; the Rename item only exists once the menu is shown.
        await screen.InvokeAsync(() => screen.FindAll(".tree-node").First(node => node.TextContent.Contains("renamed")).ContextMenu());
        await screen.InvokeAsync(() => screen.FindAll("[role=menuitem]").First(line => line.TextContent.Contains("Rename")).Click());
        screen.WaitForElement("section.dialog input", Wait).Input("renamed-copy");
        screen.Find("section.dialog form").Submit();

        screen.WaitForAssertion(() => Assert.Empty(screen.FindAll("section.dialog")), Wait);
        // Only names that start with "renamed" are kept, which drops other tests' topics; the copy
        // must be listed after its source.
        screen.WaitForAssertion(() => Assert.Equal(["renamed", "renamed-copy"], screen.FindAll(".tree-node-text").Select(node => node.TextContent).Where(name => name.StartsWith("renamed"))), Wait);
    }

    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Two partitions and a replication of 1; fails the test if the topic is not created.
    /// </summary>
    private async Task CreateAsync(string topic) =>
        Assert.True((await kafka.Dispatcher.SendAsync(new CreateTopic(kafka.Connection, topic, 2, 1))).IsCreated);

    // Saves a connection to the stand-in and renders its screen, which opens it.
    private async Task<IRenderedComponent<ClusterScreen>> OpenAsync()
    {
        // A new connection is saved in the program's own services for each screen; Id! throws if
        // the save is refused.
        var saved = await Dispatcher.SendAsync(new SaveNewConnection("stand-in", kafka.Servers("plaintext"), ConnectionProtocol.Plaintext, null, "", ""));
        return Render<ClusterScreen>(parameters => parameters.Add(screen => screen.Id, saved.Id!.Value));
    }

    // Opens a topic's tab from the explorer with a double click and answers a finder of its tab. Elements are found
    // and clicked in one turn of the renderer, as the screen may re-render meanwhile.
    private static async Task<Func<AngleSharp.Dom.IElement>> OpenTopicAsync(IRenderedComponent<ClusterScreen> screen, string topic)
    {
        screen.WaitForAssertion(() => Assert.Contains(screen.FindAll(".tree-node-text"), node => node.TextContent == topic), Wait);
        await screen.InvokeAsync(() => screen.FindAll(".tree-node").First(node => node.TextContent.Contains(topic)).DoubleClick());
        // The finder searches again on each call, because a re-render replaces the elements a
        // stored reference would hold.
        return () => screen.Find(".topic-tab:not([hidden])");
    }

    // Chooses a section of the shown topic tab.
    private static Task SectionAsync(IRenderedComponent<ClusterScreen> screen, string name) =>
        screen.InvokeAsync(() => screen.FindAll(".topic-tab:not([hidden]) .header-tab").First(tab => tab.TextContent.Contains(name)).Click());
}
