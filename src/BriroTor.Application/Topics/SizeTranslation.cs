using System.Globalization;

using Jalronor.Sdk.Domain;

using BriroTor.Application.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Messages;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>The translation between a broker's directory description and the sizes Garvotec shows.</summary>
internal static class SizeTranslation
{
    /// <summary>
    /// Directories that report any other error code are dropped from both the replica lookup and
    /// the usage, so a failed directory adds no replicas and no bytes. A partition can have several
    /// replicas, future ones included, and each is listed separately.
    /// </summary>
    private const short NoError = 0;
    /// <summary>
    /// Only a mechanism refusal whose message is exactly this name becomes Kerberos.
    /// Any other mechanism falls through to Failed.
    /// </summary>
    private const string Kerberos = "GSSAPI";

    /// <summary>The sizes of a topic's replicas, grouped by their partition.</summary>
    public static ILookup<int, ReplicaSize> Replicas(
        IReadOnlyList<BrokerLogDirs> brokers,
        string topic) =>
        brokers
            .SelectMany(broker => broker.Dirs, (broker, dir) => (broker, dir))
            .Where(entry => entry.dir.ErrorCode == NoError)
            .SelectMany(
                entry => entry.dir.Partitions,
                (entry, partition) => (entry.broker, dir: entry.dir, partition))
            .Where(entry => entry.partition.Topic == topic)
            .Select(entry => (Partition: entry.partition.Partition, Replica: new ReplicaSize
            {
                Broker = entry.broker.BrokerId,
                Dir = entry.dir.Path,
                Bytes = entry.partition.Size,
                OffsetLag = entry.partition.OffsetLag,
                IsFuture = entry.partition.IsFuture,
            }))
            .ToLookup(pair => pair.Partition, pair => pair.Replica);

    /// <summary>The usage of the storage of the brokers that answered.</summary>
    public static IReadOnlyDictionary<int, BrokerUsage> Usages(IReadOnlyList<BrokerLogDirs> brokers) =>
        brokers.ToDictionary(
            broker => broker.BrokerId,
            broker =>
            {
                // Every broker gets an entry, even when all its directories failed and its list is
                // empty. Two reports with the same broker id make ToDictionary throw.
                var brokerId = broker.BrokerId;
                var directories = new List<DirUsage>();
                // Bytes sums the partitions of one directory, so sizes 100 and 250 give 350.
                directories.AddRange(
                    broker.Dirs
                        .Where(dir => dir.ErrorCode == NoError)
                        .Select(
                            dir => new DirUsage
                            {
                                Bytes = dir.Partitions.Sum(partition => partition.Size),
                                DiskTotal = dir.TotalBytes,
                                DiskFree = dir.UsableBytes,
                            }));

                return BrokerUsage.Of(brokerId, directories);
            });

    /// <summary>The amount of bytes translated with the units of the current culture.</summary>
    public static string Shown(long bytes) =>
        new MessageSize(bytes).ToString(CultureInfo.CurrentCulture);

    /// <summary>The size of a replica as the view shows it.</summary>
    public static ReplicaSizeView Viewed(ReplicaSize replica) =>
        new()
        {
            Broker = replica.Broker,
            Size = replica.Bytes,
            SizeShown = Shown(replica.Bytes),
            OffsetLag = replica.OffsetLag,
            IsFuture = replica.IsFuture,
        };

    /// <summary>The reason the sizes are not shown on a view.</summary>
    public static SizeUnavailable Unavailable(Error error) =>
        new()
        {
            Reason = error.Code switch
            {
                "garvotec.protocol.api_unsupported" => SizeUnavailableReason.Unsupported,
                "garvotec.protocol.mechanism_unsupported"
                    when error.Message == Kerberos => SizeUnavailableReason.Kerberos,
                "garvotec.clusters.denied" => SizeUnavailableReason.Denied,
                _ => SizeUnavailableReason.Failed,
            },
            Detail = error.Message,
        };
}
