using System.Globalization;
using System.Text;
using BriroTor.Contracts.Messages;

namespace BriroTor.Ui.Screens.Cluster;

/// <summary>A tab on screen: a topic, a single message of it, or a group.</summary>
internal sealed record OpenTab
{
    /// <summary>How long a shortened name can be.</summary>
    public const int NameLength = 32;

    /// <summary>The topic it works through.</summary>
    public string Topic { get; init; } = string.Empty;

    /// <summary>The group it reads through, or none for one that reads nothing.</summary>
    public string? Group { get; init; }

    /// <summary>The revision that was known, so a changed one is noticed.</summary>
    public int Revision { get; init; }

    /// <summary>How many messages have been emptied by it.</summary>
    public int Purged { get; init; }

    /// <summary>How many partitions the topic has.</summary>
    public int Partitions { get; init; }

    /// <summary>Whether the topic is one the cluster uses itself.</summary>
    public bool Internal { get; init; }

    /// <summary>The part of the cluster it comes from.</summary>
    public TopicSection Section { get; init; }

    /// <summary>A message just sent into it, or none.</summary>
    public ProducedMessage? Written { get; init; }

    /// <summary>A message opened apart, as its partition and its offset, or none.</summary>
    public (int Partition, long Offset)? Message { get; init; }

    /// <summary>
    ///     Which tab it is: the group it reads through, the message it shows, or the topic alone.
    /// </summary>
    public string Key => Group is null
        ? this.Message is ({ } p, { } o) ? string.Create(CultureInfo.InvariantCulture, $"{Topic}:{p}:{o}") : Topic
        : $"/{Group}";

    /// <summary>
    ///     Where it is displayed, kept when it is shown again: made safe for an HTML id, as a group's name may carry
    ///     what an id cannot.
    /// </summary>
    public string Panel => Group is null
        ? this.Message is ({ } p, { } o) ? string.Create(CultureInfo.InvariantCulture, $"message-{Topic}-{p}-{o}") : $"topic-{Topic}"
        : $"group-{Convert.ToHexStringLower(Encoding.UTF8.GetBytes(Group))}";

    /// <summary>The topic, with the group it reads through, or the message it shows, as the full name.</summary>
    public string Title => Group is null
        ? this.Message is ({ } p, { } o) ? string.Create(CultureInfo.InvariantCulture, $"{Topic} · {p}:{o}") : Topic
        : Group;

    /// <summary>
    ///     What is written on the tab: a message's title is shortened where it is longer than a name should be; a topic
    ///     or a group keeps its full title.
    /// </summary>
    public string Name => Message is null || Title.Length <= NameLength ? Title : $"{Title[..(NameLength - 1)]}…";
}
