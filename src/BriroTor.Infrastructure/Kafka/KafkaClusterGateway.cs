using System.Text;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Confluent.Kafka;
using Confluent.Kafka.Admin;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Clusters;
using BriroTor.Application.Groups;
using BriroTor.Application.Messages;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Messages;
using BriroTor.Application.Topics;
using BriroTor.Domain.Topics;
using BriroTor.Infrastructure.Protocol;
using BriroTor.Infrastructure.Tunnels;
using Jalronor.Sdk.Domain;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// The implementation of <see cref="IKafkaClusterGateway"/>.
/// It talks to the cluster through administrative calls and one producer per open cluster,
/// built lazily by the first produce.
///
/// <para>
/// Opening or testing a connection describes the cluster under the gateway timeout; an authentication
/// failure is returned as such and is not disguised as a network failure.
/// </para>
///
/// <para>
/// Every call of <see cref="OpenAsync"/>, <see cref="TestAsync"/>, <see cref="ListTopicsAsync"/> and
/// <see cref="DescribeAsync"/> is finite: at most the configured timeout for each request.
/// The native clients are released on the thread pool, to avoid occupying the UI thread during
/// <c>rd_kafka_destroy</c>.
/// </para>
///
/// <para>
/// Passwords, key passphrases and client secrets are replaced by <see cref="Masked"/> in the library's
/// log lines and error reasons before they are written to logs.
/// </para>
/// </summary>
public sealed partial class KafkaClusterGateway : IKafkaClusterGateway, IOpenClusters, IDisposable
{
    /// <summary>The message a gateway answers for a cluster that is not open.</summary>
    private const string NotOpen = "The connection is not open.";

    /// <summary>
    /// Waiting for a cluster to answer the verification again takes no more than 100 ms between attempts,
    /// always within the gateway timeout and cancellation.
    /// </summary>
    private static readonly TimeSpan SettleStep = TimeSpan.FromMilliseconds(100);

    /// <summary>
    /// How much longer than the broker gives a delivery report, once the produce has been
    /// reported timed out: the broker cannot receive the record after raising the error or
    /// the report itself spends time on the way, and a delivery abandoned here is a delivery
    /// that raises no error in the gateway.
    /// </summary>
    private static readonly TimeSpan ProduceMargin = TimeSpan.FromSeconds(5);

    private readonly KafkaGatewayOptions _options;
    private readonly ILogger<KafkaClusterGateway> _log;
    private readonly KafkaMessageReader _reader;
    private readonly KafkaTopicCopier _copier;

    /// <summary>
    /// The function that builds the producer of an open cluster, for the gateway tests only: in every
    /// other case the gateway opens the real <see cref="IProducer{TKey,TValue}"/>; in the gateway tests
    /// this function returns a scripted one.
    /// </summary>
    private readonly System.Func<ClusterAccess, IProducer<byte[], byte[]>> _makeProducer;

    /// <summary>Renews the MSK token of the connections that use it.</summary>
    private readonly MskTokenRefresh _tokens;

    /// <summary>The subscribers told of the connection whose open cluster goes away.</summary>
    private System.Action<ConnectionId> _closed;

    /// <summary>Guards the maps of open clusters, producers and proxies.</summary>
    private readonly Lock _turn = new();

    private readonly Dictionary<ConnectionId, (IAdminClient Client, ClusterAccess Access)> _open = new();
    private readonly Dictionary<ConnectionId, OpenProducer> _producers = new();
    private readonly Dictionary<ConnectionId, BrokerAddressProxy> _proxies = new();

    /// <summary>
    /// Creates the admin gateway for the clusters opened by the process.
    /// </summary>
    public KafkaClusterGateway(IOptions<KafkaGatewayOptions> options, ILogger<KafkaClusterGateway> log)
        : this(options, log, new AwsMskTokenSource())
    {
    }

    /// <summary>
    /// Creates the admin gateway using a given token source for MSK IAM connections. The production
    /// code always uses the AWS one.
    /// </summary>
    internal KafkaClusterGateway(
        IOptions<KafkaGatewayOptions> options,
        ILogger<KafkaClusterGateway> log,
        IMskTokenSource tokens)
    {
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(log);
        ArgumentNullException.ThrowIfNull(tokens);

        // Options are read once here; later changes to the options do not reach an existing
        // gateway.
        _options = options.Value;
        _log = log;
        // The reader and the copier share this one token refresh with the gateway's own clients.
        _tokens = new MskTokenRefresh(tokens, _options.Timeout);
        _reader = new KafkaMessageReader(log, _options.ReadTimeout, _tokens);
        _copier = new KafkaTopicCopier(_reader, _options.ReadTimeout, _options.FlushTimeout);
    }

    /// <summary>
    /// Creates the admin gateway with the producer each open cluster is built with supplied, for the
    /// gateway tests. <paramref name="makeProducer"/> answers the one a connection needs; the rest
    /// behaves as a production gateway would. The production code always uses the constructors that
    /// build the real one.
    /// </summary>
    internal KafkaClusterGateway(
        IOptions<KafkaGatewayOptions> options,
        ILogger<KafkaClusterGateway> log,
        System.Func<ClusterAccess, IProducer<byte[], byte[]>> makeProducer)
        : this(options, log)
    {
        ArgumentNullException.ThrowIfNull(makeProducer);

        // This is the only place that sets the factory. It stays null under the other
        // constructors, and MakeProducer then builds the real producer.
        _makeProducer = makeProducer;
    }

    /// <summary>
    /// The connections whose cluster is open, for the gateway tests.
    /// </summary>
    internal IReadOnlyCollection<ConnectionId> Open
    {
        get
        {
            using var scope = _turn.EnterScope();
            // The keys are copied under the turn, so callers get a snapshot that later opens and
            // closes do not change.
            return _open.Keys.ToArray();
        }
    }

    /// <summary>
    /// The ports of every proxy a connection brings to light, for the tests of a brokered
    /// reach: they allow the fake broker at the other end to be <i>spoken to</i>, which the
    /// network test never does.
    /// </summary>
    internal IReadOnlyList<int> ProxyPortsOf(ConnectionId id)
    {
        using var scope = _turn.EnterScope();
        // An unknown connection, or one without a proxy, gives an empty list.
        return _proxies.TryGetValue(id, out var proxy) ? proxy.Ports : [];
    }

    event System.Action<ConnectionId> IOpenClusters.Closed
    {
        add { using var scope = _turn.EnterScope(); _closed += value; }
        remove { using var scope = _turn.EnterScope(); _closed -= value; }
    }

    /// <summary>Says on which account a connection's open cluster is, if it is open.</summary>
    ClusterAccess IOpenClusters.AccessOf(ConnectionId id)
    {
        using var scope = _turn.EnterScope();
        return _open.TryGetValue(id, out var open) ? open.Access : null;
    }

    /// <summary>The brokers of an open cluster the library already knows.</summary>
    async Task<ClusterMap> IOpenClusters.MapAsync(ConnectionId id, CancellationToken cancellationToken)
    {
        // A connection that is not open answers null instead of throwing.
        var client = OpenClient(id);
        if (client is null)
        {
            return null;
        }

        // The synchronous call goes to the thread pool: it cannot be given a token, so the
        // await breaks away at once if that one is cancelled first.
        var timeout = _options.Timeout;
        try
        {
            // GetMetadata blocks a thread and takes no token. If the wait is abandoned, the call
            // keeps running on the pool until its own timeout.
            var metadata = await Task.Run(() => client.GetMetadata(timeout), CancellationToken.None)
                .WaitAsync(_options.Timeout, cancellationToken).ConfigureAwait(false);

            return new ClusterMap
            {
                Brokers = metadata.Brokers.ToDictionary(
                    broker => broker.BrokerId,
                    broker => new BrokerEndpoint { Host = broker.Host, Port = broker.Port }),
                Partitions = metadata.Topics
                    .Where(topic => !topic.Error.IsError)
                    .ToDictionary(
                        topic => topic.Topic,
                        topic => topic.Partitions.Count,
                        StringComparer.Ordinal),
            };
        }
        catch (KafkaException ex)
        {
            // Library errors and timeouts are thrown as protocol refusals, unlike the public
            // methods, which return them.
            throw new ProtocolRefusal(RequestErrors.Refusal(ex.Error));
        }
        catch (TimeoutException)
        {
            throw new ProtocolRefusal(ClusterErrors.TimedOut(string.Empty));
        }
    }

    /// <summary>The broker the controller is on, answered by the cluster's description.</summary>
    async Task<int?> IOpenClusters.ControllerAsync(ConnectionId id, CancellationToken cancellationToken)
    {
        var reach = await DescribeAsync(id, cancellationToken).ConfigureAwait(false);

        if (reach.Overview is { } overview)
        {
            return overview.ControllerId
                ?? throw new ProtocolRefusal(ClusterErrors.Failed("The cluster names no controller."));
        }

        // If the description was refused while the connection is still open, that refusal is
        // thrown. If the connection closed meanwhile, the answer is null.
        return OpenClient(id) is null ? null : throw new ProtocolRefusal(reach.Result.Error);
    }

    /// <summary>
    /// Opens the cluster of a connection and tests it: the administrative client is kept only if the
    /// reachability test passes. On failure the client is released in the background and the refusal
    /// is returned.
    /// </summary>
    public async Task<ClusterReach> OpenAsync(
        ConnectionId id, ClusterAccess access, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(access);

        var (client, reach, built, proxy) = await ReachAsync(access, cancellationToken).ConfigureAwait(false);

        // A client without an overview means the reachability test failed. It is not kept, and the
        // previous open cluster, if any, stays untouched.
        if (client is null || reach.Overview is null)
        {
            LetGo(client, proxy);
            return reach;
        }

        (IAdminClient Client, ClusterAccess Access) previous;
        OpenProducer producer;
        BrokerAddressProxy before;
        using (_turn.EnterScope())
        {
            // The swap happens in one turn: any reader from here on sees the new client, proxy and
            // access together. The old ones are released outside the turn.
            _open.TryGetValue(id, out previous);
            _open[id] = (client, built);

            // Built lazily by the next produce, under this same turn, to break it only then.
            _producers.Remove(id, out producer);

            // The proxy on the cluster being replaced is let go with it, on which the answer
            // stops being possible.
            _proxies.Remove(id, out before);
            if (proxy is not null)
            {
                _proxies[id] = proxy;
            }
        }

        // Already open: the client is one against another reach, so it is let go and the
        // producer rebuilt the same way.
        if (previous.Client is not null)
        {
            // Subscribers are told before the replaced client is disposed, so they stop using it
            // first. The new client is already in the map by then.
            Closed(id);
            await Task.Run(previous.Client.Dispose, CancellationToken.None).ConfigureAwait(false);
        }

        await LetGoAsync(producer).ConfigureAwait(false);

        if (before is not null)
        {
            await before.DisposeAsync().ConfigureAwait(false);
        }

        return reach;
    }

    /// <summary>Tests an account and answers a cluster that does not come up.</summary>
    /// <returns>The reach is answered.</returns>
    public async Task<ClusterReach> TestAsync(ClusterAccess access, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(access);

        var (client, reach, _, proxy) = await ReachAsync(access, cancellationToken)
            .ConfigureAwait(false);

        LetGo(client, proxy);

        return reach;
    }

    /// <summary>
    /// The topics of an open cluster, given by <b>its</b> administrative client
    /// (<see cref="IAdminClient.GetMetadata(TimeSpan)"/>) when it answers within the gateway timeout;
    /// otherwise the listing is refused.
    /// </summary>
    public async Task<TopicListing> ListTopicsAsync(ConnectionId id, CancellationToken cancellationToken)
    {
        var client = OpenClient(id);
        if (client is null)
        {
            // Topics whose metadata carries an error are left out of the listing, not refused.
            return TopicListing.Refused(Domain.Clusters.ClusterErrors.Failed(NotOpen));
        }

        // The synchronous call goes to the thread pool: it cannot be given a token, so the
        // await breaks away at once if that one is cancelled first.
        var timeout = _options.Timeout;
        try
        {
            var metadata = await Task.Run(() => client.GetMetadata(timeout), CancellationToken.None)
                .WaitAsync(_options.Timeout, cancellationToken).ConfigureAwait(false);

            var topics = new List<TopicSummary>();
            topics.AddRange(metadata.Topics
                .Where(topic => !topic.Error.IsError)
                .Select(topic => new TopicSummary { Name = topic.Topic, Partitions = topic.Partitions.Count }));

            return TopicListing.Listed(topics);
        }
        catch (KafkaException ex)
        {
            return TopicListing.Refused(RequestErrors.Refusal(ex.Error));
        }
        catch (TimeoutException)
        {
            return TopicListing.Refused(Domain.Clusters.ClusterErrors.TimedOut(string.Empty));
        }
    }

    /// <summary>
    /// The reach of an open cluster, given by <b>its</b> administrative client (<c>DescribeClusterAsync</c>)
    /// when it answers within the gateway timeout; otherwise the verification is refused.
    /// </summary>
    public async Task<ClusterReach> DescribeAsync(ConnectionId id, CancellationToken cancellationToken)
    {
        var client = OpenClient(id);
        if (client is null)
        {
            return ClusterReach.Refused(ClusterErrors.Failed(NotOpen));
        }

        var timeout = _options.Timeout;
        try
        {
            var described = await client
                .DescribeClusterAsync(new DescribeClusterOptions { RequestTimeout = timeout })
                .WaitAsync(timeout, cancellationToken).ConfigureAwait(false);

            return ClusterReach.Reached(Overview(described));
        }
        catch (KafkaException ex)
        {
            return ClusterReach.Refused(RequestErrors.Refusal(ex.Error));
        }
        catch (TimeoutException)
        {
            return ClusterReach.Refused(ClusterErrors.TimedOut(string.Empty));
        }
    }

    /// <summary>
    /// Creates a topic through the administrative client of the open cluster and answers success
    /// once the cluster has been given the time to list it.
    /// </summary>
    public async Task<Result> CreateTopicAsync(ConnectionId id, TopicSpec spec, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(spec);

        var client = OpenClient(id);
        if (client is null)
        {
            return Result.Failure(Domain.Clusters.ClusterErrors.Failed(NotOpen));
        }

        var timeout = _options.Timeout;
        try
        {
            await client.CreateTopicsAsync(
                    [new TopicSpecification
                    {
                        Name = spec.Name.Value,
                        NumPartitions = spec.Partitions,
                        ReplicationFactor = (short)spec.ReplicationFactor,
                        Configs = spec.Configs.ToDictionary(pair => pair.Key, pair => pair.Value, StringComparer.Ordinal),
                    }],
                    new CreateTopicsOptions { RequestTimeout = timeout, OperationTimeout = timeout })
                .WaitAsync(timeout, cancellationToken).ConfigureAwait(false);
        }
        catch (CreateTopicsException ex)
        {
            // Only one topic is requested, so the exception carries exactly one result.
            return Result.Failure(
                RequestErrors.CreationRefusal(ex.Results.Single().Error));
        }
        catch (KafkaException ex)
        {
            return Result.Failure(RequestErrors.Refusal(ex.Error));
        }
        catch (TimeoutException)
        {
            return Result.Failure(Domain.Clusters.ClusterErrors.TimedOut(string.Empty));
        }

        await SettleAsync(client, spec.Name.Value, listed: true, cancellationToken).ConfigureAwait(false);

        return Result.Success();
    }

    /// <summary>
    /// Deletes a topic the same way: a topic the cluster refuses to delete comes back in
    /// <c>DeleteTopicsException</c> as a refusal, and the answer of success waits for the
    /// cluster to stop listing the topic.
    /// </summary>
    public async Task<Result> DeleteTopicAsync(ConnectionId id, TopicName name, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(name);

        var client = OpenClient(id);
        if (client is null)
        {
            return Result.Failure(Domain.Clusters.ClusterErrors.Failed(NotOpen));
        }

        var timeout = _options.Timeout;
        try
        {
            await client.DeleteTopicsAsync(
                    [name.Value],
                    new DeleteTopicsOptions { RequestTimeout = timeout, OperationTimeout = timeout })
                .WaitAsync(timeout, cancellationToken).ConfigureAwait(false);
        }
        catch (DeleteTopicsException ex) when (RequestErrors.DeletionRefusal(ex.Results.Single().Error) is { } refusal)
        {
            return Result.Failure(refusal);
        }
        catch (DeleteTopicsException)
        {
            // The topic no longer exists: what a deletion is asking for, settled below.
        }
        catch (KafkaException ex)
        {
            return Result.Failure(RequestErrors.Refusal(ex.Error));
        }
        catch (TimeoutException)
        {
            return Result.Failure(Domain.Clusters.ClusterErrors.TimedOut(string.Empty));
        }

        await SettleAsync(client, name.Value, listed: false, cancellationToken).ConfigureAwait(false);

        return Result.Success();
    }

    /// <summary>
    /// A new total of partitions through <c>create_partitions</c>; success is answered once every
    /// partition has a leader, and the connection's producer is rebuilt by the next produce.
    /// </summary>
    public async Task<Result> AddPartitionsAsync(
        ConnectionId id, TopicName topic, int total, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(topic);

        var client = OpenClient(id);
        if (client is null)
        {
            return Result.Failure(Domain.Clusters.ClusterErrors.Failed(NotOpen));
        }

        var timeout = _options.Timeout;
        try
        {
            await client.CreatePartitionsAsync(
                    [new PartitionsSpecification { Topic = topic.Value, IncreaseTo = total }],
                    new CreatePartitionsOptions { RequestTimeout = timeout, OperationTimeout = timeout })
                .WaitAsync(timeout, cancellationToken).ConfigureAwait(false);
        }
        catch (CreatePartitionsException ex)
        {
            // Only one partition specification is sent, so exactly one result comes back.
            return Result.Failure(RequestErrors.AdditionRefusal(ex.Results.Single().Error));
        }
        catch (KafkaException ex)
        {
            return Result.Failure(RequestErrors.AdditionRefusal(ex.Error));
        }
        catch (TimeoutException)
        {
            return Result.Failure(Domain.Clusters.ClusterErrors.TimedOut(string.Empty));
        }

        await SettlePartitionsAsync(client, topic.Value, total, cancellationToken).ConfigureAwait(false);

        // Its partition map no longer names them all: the same producer breaks, to be built again
        // by the next produce.
        OpenProducer broken;
        // The producer is taken out in its own turn and released outside it. A produce already
        // holding the old instance finishes on it.
        using (_turn.EnterScope()) { _ = _producers.Remove(id, out broken); }

        await LetGoAsync(broken).ConfigureAwait(false);

        return Result.Success();
    }

    /// <summary>
    /// The leaders of the listed partitions of a topic, elected by the cluster's own election.
    /// </summary>
    public Task<ElectionReport> ElectLeadersAsync(
        ConnectionId id,
        TopicName topic,
        IReadOnlyList<int> partitions,
        LeaderElectionKind kind,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(topic);

        var client = OpenClient(id);
        if (client is null)
        {
            return Task.FromResult(ElectionReport.Refused(Domain.Clusters.ClusterErrors.Failed(NotOpen)));
        }

        return KafkaLeaderElector.ElectAsync(client, topic, partitions, kind, _options.Timeout, _options.SettleTimeout, cancellationToken);
    }

    /// <summary>
    /// The beginning of each listed partition moved ahead by deleting the records before the given end.
    /// </summary>
    public Task<PurgeReport> PurgeAsync(
        ConnectionId id, TopicName topic, IReadOnlyList<PartitionEnd> ends, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(topic);
        ArgumentNullException.ThrowIfNull(ends);

        var client = OpenClient(id);
        if (client is null)
        {
            return Task.FromResult(PurgeReport.Refused(Domain.Clusters.ClusterErrors.Failed(NotOpen)));
        }

        return KafkaTopicPurger.PurgeAsync(client, topic, ends, _options.Timeout, cancellationToken);
    }

    /// <summary>
    /// Every message of one topic copied into a new one, under the source connection's own account: the
    /// target is created with the source's partitions, replication factor and dynamic settings, and the
    /// copy is written by a producer made for this copy alone.
    /// </summary>
    public async IAsyncEnumerable<CopyProgress> CopyTopicAsync(
        ConnectionId id,
        TopicCopy copy,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(copy);

        (IAdminClient Client, ClusterAccess Access)? opened;
        using (_turn.EnterScope())
        {
            opened = _open.TryGetValue(id, out var found) ? found : null;
        }

        if (opened is not { } source)
        {
            yield return CopyProgress.Refused(Domain.Clusters.ClusterErrors.Failed(NotOpen));
            yield break;
        }

        // The positions of the source, again for every run: the numbering and the targets are
        // worked out from them.
        var listed = await KafkaTopicDescriber.DescribePartitionsAsync(
            source.Client, copy.Source, _options.Timeout, cancellationToken).ConfigureAwait(false);

        // A topic with no partitions is refused. When the description reports no error, the topic
        // is treated as gone.
        if (listed.Partitions is not { Count: > 0 } partitions)
        {
            yield return CopyProgress.Refused(listed.Result.Error ?? TopicErrors.Gone(string.Empty));
            yield break;
        }

        var configured = await KafkaTopicDescriber.DescribeConfigAsync(
            source.Client, copy.Source, _options.Timeout, cancellationToken).ConfigureAwait(false);

        if (configured.Entries is not { } entries)
        {
            yield return CopyProgress.Refused(configured.Result.Error);
            yield break;
        }

        // The replication factor is copied from the first partition's replica count, with a floor
        // of 1. For example, three replicas give a factor of 3.
        var replicationFactor = Math.Max(partitions[0].Replicas.Count, 1);

        // Only what names itself: the partitions and the replication factor are what the copy
        // asks for, and what any topic built without them would default.
        var configs = string.Join(
            '\n',
            entries
                .Where(entry => entry is { Origin: ConfigOrigin.Topic, IsHidden: false, Value: not null })
                .Select(entry => $"{entry.Name}={entry.Value}"));

        var isValidSpec = TopicSpec.TryCreate(
            copy.Target.Value,
            partitions.Count,
            replicationFactor,
            replicationFactor,
            new TopicOptions { OtherConfigs = configs },
            out var spec,
            out var errors);

        if (!isValidSpec)
        {
            yield return CopyProgress.Refused(errors[0]);
            yield break;
        }

        // This looks the connection up again, so a close in between refuses the copy before
        // anything is written.
        var created = await CreateTopicAsync(id, spec, cancellationToken).ConfigureAwait(false);
        if (created.Error is { } refusal)
        {
            yield return CopyProgress.Refused(refusal);
            yield break;
        }

        // The source's own account (the copy lives on its connection).
        var producer = MakeProducer(source.Access);

        try
        {
            await foreach (var progress in _copier.CopyAsync(
                               source.Access, copy, partitions, producer.Producer, cancellationToken)
                               .WithCancellation(cancellationToken).ConfigureAwait(false))
            {
                yield return progress;
            }
        }
        finally
        {
            // This runs when the enumeration ends, fails or is abandoned by the consumer. The
            // producer is disposed without a flush.
            producer.Producer.Dispose();
        }
    }

    /// <summary>
    /// Reads the positions of a topic with the administrative client of the open cluster.
    /// </summary>
    public Task<PartitionListing> DescribePartitionsAsync(
        ConnectionId id,
        TopicName topic,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(topic);

        var client = OpenClient(id);
        if (client is null)
        {
            return Task.FromResult(PartitionListing.Refused(Domain.Clusters.ClusterErrors.Failed(NotOpen)));
        }

        return KafkaTopicDescriber.DescribePartitionsAsync(client, topic, _options.Timeout, cancellationToken);
    }

    /// <summary>
    /// Reads the settings of a topic with the administrative client of the open cluster, with the
    /// cluster timeout on the request.
    /// </summary>
    public Task<ConfigListing> DescribeConfigAsync(
        ConnectionId id,
        TopicName topic,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(topic);

        var client = OpenClient(id);
        if (client is null)
        {
            return Task.FromResult(ConfigListing.Refused(Domain.Clusters.ClusterErrors.Failed(NotOpen)));
        }

        return KafkaTopicDescriber.DescribeConfigAsync(client, topic, _options.Timeout, cancellationToken);
    }

    /// <summary>
    /// Writes settings of a topic through the administrative client of the open cluster, with the resource in
    /// <c>ConfigResource.Type = Topic</c>, each change as an incremental <c>Set</c> or <c>Delete</c>,
    /// and the cluster timeout on the request.<para/>
    /// A change the cluster refuses is answered with the cluster's refusal; with
    /// <paramref name="validateOnly"/> the change is only validated. An admin call that does not answer
    /// within the timeout is refused, and so is one the library reports in any other way.
    /// </summary>
    public async Task<Result> AlterConfigAsync(
        ConnectionId id,
        TopicName topic,
        IReadOnlyList<ConfigChange> changes,
        bool validateOnly,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(topic);
        ArgumentNullException.ThrowIfNull(changes);

        var client = OpenClient(id);
        if (client is null)
        {
            return Result.Failure(Domain.Clusters.ClusterErrors.Failed(NotOpen));
        }

        var timeout = _options.Timeout;
        var entries = changes.Select(change => new ConfigEntry
        {
            Name = change.Name,
            Value = change.Value,
            IncrementalOperation = change.Operation is ConfigOperation.Set
                ? AlterConfigOpType.Set : AlterConfigOpType.Delete,
        }).ToList();

        try
        {
            await client.IncrementalAlterConfigsAsync(
                    new Dictionary<ConfigResource, List<ConfigEntry>>
                    {
                        [new ConfigResource { Type = Confluent.Kafka.Admin.ResourceType.Topic, Name = topic.Value }] = entries,
                    },
                    new IncrementalAlterConfigsOptions { RequestTimeout = timeout, ValidateOnly = validateOnly })
                .WaitAsync(timeout, cancellationToken).ConfigureAwait(false);
        }
        catch (IncrementalAlterConfigsException ex)
        {
            // The report naming the refusal, or the exception's own error when no report
            // names one: the cluster's own message is in either.
            return Result.Failure(
                RequestErrors.AlterationRefusal(
                    ex.Results.Select(result => result.Error).FirstOrDefault(error => error.IsError) ?? ex.Error));
        }
        catch (KafkaException ex)
        {
            return Result.Failure(RequestErrors.AlterationRefusal(ex.Error));
        }
        catch (TimeoutException)
        {
            return Result.Failure(Domain.Clusters.ClusterErrors.TimedOut(string.Empty));
        }

        return Result.Success();
    }

    /// <summary>
    /// The consumer groups of an open cluster.
    /// </summary>
    public Task<GroupListing> ListConsumerGroupsAsync(ConnectionId id, CancellationToken cancellationToken)
    {
        var client = OpenClient(id);
        if (client is null)
        {
            return Task.FromResult(GroupListing.Refused(Domain.Clusters.ClusterErrors.Failed(NotOpen)));
        }

        return KafkaGroupDescriber.ListAsync(client, _options.Timeout, cancellationToken);
    }

    /// <summary>
    /// One group: its state and every member's assignment, answered while the connection is open.
    /// </summary>
    public Task<GroupDescription> DescribeConsumerGroupAsync(
        ConnectionId id,
        string group,
        CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(group);

        var client = OpenClient(id);
        if (client is null)
        {
            return Task.FromResult(GroupDescription.Refused(Domain.Clusters.ClusterErrors.Failed(NotOpen)));
        }

        return KafkaGroupDescriber.DescribeAsync(client, group, _options.Timeout, cancellationToken);
    }

    /// <summary>
    /// Deletes a consumer group of an open cluster.
    /// </summary>
    public Task<Result> DeleteConsumerGroupAsync(ConnectionId id, string group, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(group);

        var client = OpenClient(id);
        if (client is null)
        {
            return Task.FromResult(Result.Failure(Domain.Clusters.ClusterErrors.Failed(NotOpen)));
        }

        return KafkaGroupDescriber.DeleteAsync(client, group, _options.Timeout, cancellationToken);
    }

    /// <summary>
    /// Reads the messages of a request through the message reader, on the account of the open cluster.
    /// </summary>
    public async Task<MessageReading> ReadMessagesAsync(
        ConnectionId id, ReadRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        ClusterAccess access;
        IAdminClient client;

        // The client and the access are copied under the turn and used outside it, so a close
        // during the read does not block on the turn.
        using (_turn.EnterScope())
        {
            if (!_open.TryGetValue(id, out var open))
            {
                return MessageReading.Refused(Domain.Clusters.ClusterErrors.Failed(NotOpen));
            }

            (client, access) = open;
        }

        return await _reader.ReadAsync(client, access, request, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// One message by the position that names it, fetched alone.
    /// </summary>
    public async Task<MessageLookup> GetMessageAsync(
        ConnectionId id, MessageAddress address, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(address);

        ClusterAccess access;
        IAdminClient client;

        using (_turn.EnterScope())
        {
            if (!_open.TryGetValue(id, out var open))
            {
                return MessageLookup.Refused(Domain.Clusters.ClusterErrors.Failed(NotOpen));
            }

            (client, access) = open;
        }

        return await _reader
            .GetAsync(client, access, address, _options.Timeout, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Produces a message with the cluster's producer, building it the first time (under the turn) so
    /// that a connection that never produces owns no second client. The wait for the delivery is
    /// bounded by the produce timeout plus <see cref="ProduceMargin"/>.
    /// </summary>
    public async Task<MessageDelivery> ProduceAsync(
        ConnectionId id, OutgoingMessage message, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(message);

        ClusterAccess access;
        IAdminClient client;
        OpenProducer created;

        using (_turn.EnterScope())
        {
            if (!_open.TryGetValue(id, out var open))
            {
                return MessageDelivery.Refused(Domain.Clusters.ClusterErrors.Failed(NotOpen));
            }

            (client, access) = open;

            // The producer is built inside the turn, so two concurrent first produces for one
            // connection never build two producers.
            if (!_producers.TryGetValue(id, out created))
            {
                created = MakeProducer(access);
                _producers[id] = created;
            }
        }

        // A null key stays null and is not encoded as an empty key; the value is always encoded as
        // UTF-8.
        var record = new Message<byte[], byte[]>
        {
            Key = message.Key is null ? null : Encoding.UTF8.GetBytes(message.Key),
            Value = Encoding.UTF8.GetBytes(message.Value),
        };

        try
        {
            // The write goes where a partition was asked for, otherwise the producer's
            // partitioner chooses; the wait gets more room than the produce timeout.
            var bounded = _options.ProduceTimeout + ProduceMargin;
            // The library's produce is given no token: cancellation and the bounded wait only
            // abandon the await, and the record may still be delivered later.
            var result = message.Partition is { } partition
                ? await created.Producer.ProduceAsync(
                        new TopicPartition(message.Topic.Value, new Confluent.Kafka.Partition(partition)),
                        record,
                        CancellationToken.None)
                    .WaitAsync(bounded, cancellationToken)
                    .ConfigureAwait(false)
                : await created.Producer.ProduceAsync(message.Topic.Value, record, CancellationToken.None)
                    .WaitAsync(bounded, cancellationToken)
                    .ConfigureAwait(false);

            return MessageDelivery.Delivered(new WrittenMessage
            {
                Partition = result.Partition.Value,
                Offset = result.Offset.Value,
                Timestamp = result.Timestamp.Type is not TimestampType.NotAvailable
                    ? DateTimeOffset.FromUnixTimeMilliseconds(result.Timestamp.UnixTimestampMs)
                    : null,
            });
        }
        catch (KafkaException ex)
        {
            // The fatal error the producer's error handler recorded is preferred to the
            // exception's own one. A fatal error, or a Local_Fatal exception, means the producer
            // cannot be used again, so it is dropped and the next produce builds a new one.
            var error = created.Fatal ?? ex.Error;
            if (error.IsFatal || ex.Error.Code == ErrorCode.Local_Fatal)
            {
                // Only this exact producer instance is removed. A producer that a concurrent
                // produce built in the meantime stays in place.
                await ForgetAsync(id, created).ConfigureAwait(false);
            }

            return MessageDelivery.Refused(RequestErrors.ProductionRefusal(error));
        }
        catch (TimeoutException)
        {
            // The bounded call gave up on the library's own report: the produce itself may yet
            // fail, after the answer has been given to the view.
            return MessageDelivery.Refused(Domain.Clusters.ClusterErrors.TimedOut(string.Empty));
        }
    }

    /// <summary>
    /// Removes the administrative client, the producer and the proxy of the connection from the maps and
    /// releases them: the producer is flushed with the configured timeout and the clients are disposed on
    /// the thread pool.
    /// </summary>
    public async Task CloseAsync(ConnectionId id, CancellationToken cancellationToken)
    {
        (IAdminClient Client, ClusterAccess Access) open;
        BrokerAddressProxy proxy;
        OpenProducer producer;

        using (_turn.EnterScope())
        {
            // A connection that is not open leaves each of these as default or null; every release
            // below checks for that.
            _open.Remove(id, out open);
            _producers.Remove(id, out producer);
            _proxies.Remove(id, out proxy);
        }

        // After the removal, outside the turn: the subscribers are told, and the producer is
        // let go too.
        Closed(id);
        // Subscribers are told before any release begins, so they stop using the client first. The
        // producer is flushed before the admin client and the proxy go.
        await LetGoAsync(producer).ConfigureAwait(false);

        if (open.Client is not null)
        {
            // The disposal runs on the thread pool.
            await Task.Run(open.Client.Dispose, CancellationToken.None).ConfigureAwait(false);
        }

        if (proxy is not null)
        {
            await proxy.DisposeAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Releases every cluster still open. Called at the end of the process: it tells the subscribers,
    /// lets the producers finish what is still in the buffer within the flush timeout and disposes the
    /// administrative clients and proxies.
    /// </summary>
    public void Dispose()
    {
        IAdminClient[] clients;
        OpenProducer[] producers;
        BrokerAddressProxy[] proxies;
        ConnectionId[] closing;

        using (_turn.EnterScope())
        {
            closing = _open.Keys.ToArray();
            clients = _open.Values.Select(open => open.Client).ToArray();
            producers = _producers.Values.ToArray();
            proxies = _proxies.Values.ToArray();
            // The maps are cleared inside the same turn as the snapshot, so any call after this
            // sees every connection as closed.
            _open.Clear();
            _producers.Clear();
            _proxies.Clear();
        }

        // The subscribers are told outside the turn, one connection at a time, before the
        // flushes begin.
        foreach (var id in closing)
        {
            Closed(id);
        }

        foreach (var producer in producers)
        {
            // Dispose is synchronous. Each flush blocks for up to the flush timeout in turn; for
            // example, three producers and a 10 s flush timeout can take up to 30 s.
            Flush(producer);
        }

        foreach (var client in clients)
        {
            // Admin clients are disposed on the calling thread here, unlike the other release
            // paths, which use the thread pool.
            client.Dispose();
        }

        foreach (var proxy in proxies)
        {
            proxy.Dispose();
        }
    }

    /// <summary>Tells the subscribers of the connection whose cluster went away.</summary>
    private void Closed(ConnectionId id)
    {
        System.Action<ConnectionId> action;
        // The delegate is read under the turn and invoked outside it, so a subscriber never runs
        // while the maps are locked.
        using (_turn.EnterScope()) { action = _closed; }
        action?.Invoke(id);
    }

    /// <summary>Builds the producer of an account, wiring the library's log and errors to the gateway.</summary>
    private OpenProducer MakeProducer(ClusterAccess access)
    {
        // The test replaces it: the producers of the gateway tests are scripted ones.
        if (_makeProducer is { } make)
        {
            // A scripted producer gets no log or error handler, so its Fatal stays whatever the
            // script leaves.
            return new OpenProducer { Producer = make(access) };
        }

        // This stays null until Build returns, and the error handler can fire before then; the
        // null-conditional call drops errors seen that early.
        OpenProducer made = null;

        // The producer configuration carries the produce timeout. The bounded wait in ProduceAsync
        // adds ProduceMargin on top of it.
        var builder = new ProducerBuilder<byte[], byte[]>(KafkaClientConfiguration.ProducerOf(access, _options.ProduceTimeout))
            .SetLogHandler((_, line) => ClientLogged(
                _log, LevelOf(line.Level), line.Facility, line.Name, Masked(line.Message, access)))
            .SetErrorHandler((_, error) =>
            {
                made?.Saw(error);

                // Fatal errors are logged as warnings and others at debug level; either way, any
                // secret in the reason is masked first.
                ClientFailed(_log, error.IsFatal ? LogLevel.Warning : LogLevel.Debug, error.Code, Masked(error.Reason, access));
            });

        // Only connections that use the MSK token get a refresh handler; every other connection
        // builds without one.
        if (_tokens.HandlerOf(access) is { } refresh)
        {
            builder.SetOAuthBearerTokenRefreshHandler((client, config) => refresh(client, config));
        }

        var producer = builder.Build();
        made = new OpenProducer { Producer = producer };
        return made;
    }

    /// <summary>
    /// Flushes and releases a producer that is already off the map. The flush runs on the thread pool:
    /// it blocks, bounded by its timeout.
    /// </summary>
    private Task LetGoAsync(OpenProducer open)
    {
        // A null producer, meaning the connection never produced, needs no flush or disposal.
        return open is null ? Task.CompletedTask : Task.Run(() => Flush(open));
    }

    /// <summary>
    /// Takes a broken producer out of the map — only ours, never a fresh one a competitor started —
    /// and releases it.
    /// </summary>
    private Task ForgetAsync(ConnectionId id, OpenProducer open)
    {
        using (_turn.EnterScope())
        {
            // The producer is only removed if the map still holds this very instance.
            if (_producers.TryGetValue(id, out var current) && ReferenceEquals(current, open))
            {
                _producers.Remove(id);
            }
        }

        return LetGoAsync(open);
    }

    /// <summary>
    /// Lets a producer go: the library's flush runs (bounded by its timeout) and the producer is
    /// disposed. A <c>KafkaException</c> of the flush is logged; the producer is released in every case.
    /// </summary>
    private void Flush(OpenProducer open)
    {
        try
        {
            // The flush can give up at the timeout and leave records undelivered; the producer is
            // disposed either way.
            open.Producer.Flush(_options.FlushTimeout);
        }
        catch (KafkaException failed)
        {
            ClientNotLetGo(_log, failed);
        }
        finally
        {
            // Disposal runs even when the flush throws, so the native producer is always released.
            open.Producer.Dispose();
        }
    }

    /// <summary>The administrative client of an open cluster, or <c>null</c> if the connection is not open.</summary>
    private IAdminClient OpenClient(ConnectionId id)
    {
        using var scope = _turn.EnterScope();
        return _open.TryGetValue(id, out var open) ? open.Client : null;
    }

    /// <summary>
    /// Waits for the cluster to list (or to cease listing) the named topic, reading its metadata every
    /// <c>SettleStep</c>, always bounded by the settle timeout and by cancellation of the call.
    /// </summary>
    private Task SettleAsync(IAdminClient client, string topic, bool listed, CancellationToken cancellationToken)
    {
        // Topic names are compared ordinally. An entry that carries an error counts as not listed,
        // so a deletion settles once the topic either disappears or errors.
        return SettleAsync(
            client,
            topics => topics.Any(described => !described.Error.IsError && described.Topic == topic) == listed,
            cancellationToken);
    }

    /// <summary>
    /// Waits for a cluster to place a leader on every partition of a topic that has acquired partitions,
    /// then asks the latest offset of every partition until the cluster answers, within the same deadline.
    /// </summary>
    private async Task SettlePartitionsAsync(
        IAdminClient client, string topic, int total, CancellationToken cancellationToken)
    {
        // The deadline is taken once. The leader wait below starts its own settle timeout, and the
        // offset loop afterwards only gets what is left of this deadline. If the leader wait uses
        // it all, the offsets are never asked.
        var until = DateTimeOffset.UtcNow + _options.SettleTimeout;

        await SettleAsync(
                client,
                topics => topics.Any(described =>
                    !described.Error.IsError &&
                    described.Topic == topic &&
                    described.Partitions.Count >= total &&
                    described.Partitions.All(partition => !partition.Error.IsError && partition.Leader >= 0)),
                cancellationToken)
            .ConfigureAwait(false);

        // Offsets are asked for partitions 0 to total - 1. For example, a total of 6 lists
        // partitions 0 to 5.
        var partitions = Enumerable.Range(0, total)
            .Select(partition => new TopicPartitionOffsetSpec
            {
                TopicPartition = new TopicPartition(topic, new Confluent.Kafka.Partition(partition)),
                OffsetSpec = OffsetSpec.Latest(),
            })
            .ToList();

        // When the deadline passes, the method simply returns. Settling never turns into a
        // failure, and the caller still answers success.
        while (DateTimeOffset.UtcNow < until)
        {
            var bounded = until - DateTimeOffset.UtcNow;
            try
            {
                await client.ListOffsetsAsync(
                        partitions,
                        new ListOffsetsOptions { RequestTimeout = bounded })
                    .WaitAsync(bounded, cancellationToken)
                    .ConfigureAwait(false);
                return;
            }
            catch (Exception failure) when (failure is KafkaException or TimeoutException)
            {
                // Naming a partition of a topic still acquiring them is the answer while a
                // leader is not there yet: kept waiting as long as the deadline allows.
            }

            // Cancellation during the pause throws OperationCanceledException out of the call,
            // even though the change itself has already been made.
            await Task.Delay(SettleStep, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Waits for the cluster's metadata to satisfy <paramref name="settled"/>;
    /// the reading runs on the thread pool, bounded by the timeout and by the cancellation.
    /// </summary>
    private async Task SettleAsync(
        IAdminClient client,
        Func<IReadOnlyList<TopicMetadata>, bool> settled,
        CancellationToken cancellationToken)
    {
        var until = DateTimeOffset.UtcNow + _options.SettleTimeout;
        // The settle loop stops at the first metadata that satisfies the condition. Otherwise it
        // gives up quietly at the deadline; only cancellation throws.
        while (DateTimeOffset.UtcNow < until)
        {
            // Each attempt gets only the time remaining. For example, with 10 s of settle timeout
            // and 9.7 s elapsed, the next read is bounded by 0.3 s.
            var bounded = until - DateTimeOffset.UtcNow;
            try
            {
                var metadata = await Task
                    .Run(() => client.GetMetadata(bounded), CancellationToken.None)
                    .WaitAsync(bounded, cancellationToken).ConfigureAwait(false);
                if (settled(metadata.Topics))
                {
                    return;
                }
            }
            catch (Exception failed) when (failed is KafkaException or TimeoutException)
            {
                // The cluster still does not answer for the change: keep waiting.
            }

            await Task.Delay(SettleStep, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Brings an account to light: with no route it brings the connection's address itself
    /// in; with a route it crosses over a jump host into a client built on that route (and,
    /// under a plaintext protocol, under a local proxy that carries the bootstrap).
    /// </summary>
    private async Task<(IAdminClient Client, ClusterReach Reach, ClusterAccess Access, BrokerAddressProxy Proxy)>
        ReachAsync(ClusterAccess access, CancellationToken cancellationToken)
    {
        var route = access.Route;
        if (route is null)
        {
            var (client, reach) = await ReachDirectlyAsync(access, cancellationToken).ConfigureAwait(false);

            return (client, reach, access, null);
        }

        // A TLS connection needs its certificates checked against the address it answers:
        // the connector's local address does not, so that route would close a door the direct
        // reach does not close.
        if (ConnectionSecurity.IsTls(access.Security.Protocol))
        {
            // Refusing a TLS route still releases its connector; otherwise nothing else would let
            // it go on this path.
            BrokerAddressProxy.LetGo(route.Connector);

            return (null, ClusterReach.Refused(ClusterErrors.TunnelNeedsPlaintext()), access, null);
        }

        BrokerAddressProxy proxy;
        try
        {
            proxy = BrokerAddressProxy.Start(
                route.Connector,
                access.Servers,
                _log);
        }
        catch (SocketException failed)
        {
            BrokerAddressProxy.LetGo(route.Connector);

            return (null, ClusterReach.Refused(ClusterErrors.Failed(failed.Message)), access, null);
        }

        // The open access points at the proxy's local bootstrap and has no route.
        // ReachDirectlyAsync therefore never takes this branch again. This local access, not the
        // caller's, is what OpenAsync keeps, so the producers and readers of the connection also
        // go through the proxy.
        var local = access with { Servers = proxy.Bootstrap, Route = null };

        try
        {
            var (client, reach) = await ReachDirectlyAsync(local, cancellationToken).ConfigureAwait(false);

            return (client, reach, local, proxy);
        }
        catch
        {
            await proxy.DisposeAsync().ConfigureAwait(false);
            throw;
        }
    }

    private async Task<(IAdminClient Client, ClusterReach Reach)> ReachDirectlyAsync(
        ClusterAccess access, CancellationToken cancellationToken)
    {
        // No client is built to be let go on a missing file the library would only name after
        // talking to the broker: the open refuses with the file's name instead.
        var missing = access.Security.Tls?.Files.FirstOrDefault(file => !File.Exists(file));
        if (missing is not null)
        {
            return (null, ClusterReach.Refused(ClusterErrors.TlsFileMissing(missing)));
        }

        // The keytab is checked only outside Windows, where the library reads it from disk.
        if (!OperatingSystem.IsWindows() && access.Security.Kerberos?.Keytab is { } keytab && !File.Exists(keytab))
        {
            return (null, ClusterReach.Refused(ClusterErrors.KeytabMissing(keytab)));
        }

        var errors = new AttemptErrors();
        var timeout = _options.Timeout;

        IAdminClient client;
        try
        {
            var builder = new AdminClientBuilder(KafkaClientConfiguration.Of(access))
                .SetLogHandler((_, line) => ClientLogged(
                    _log, LevelOf(line.Level), line.Facility, line.Name, Masked(line.Message, access)))
                .SetErrorHandler((_, error) => ClientFailed(
                    _log, errors.Saw(error) ? LogLevel.Warning : LogLevel.Debug, error.Code, Masked(error.Reason, access)));

            if (_tokens.HandlerOf(access) is { } refresh)
            {
                builder.SetOAuthBearerTokenRefreshHandler(refresh);
            }

            client = builder.Build();
        }
        catch (InvalidOperationException failed) when (access.Security.Tls is not null)
        {
            // The connector refusing a certificate (defense in depth of the dialog,
            // which already refuses those before building a client).
            return (null, ClusterReach.Refused(ClusterErrors.TlsFailed(Masked(failed.Message, access))));
        }

        try
        {
            var described = await client
                .DescribeClusterAsync(new DescribeClusterOptions { RequestTimeout = timeout })
                .WaitAsync(timeout, cancellationToken).ConfigureAwait(false);

            // The caller owns the returned client and must keep it or release it; this method does
            // not keep a reference.
            return (client, ClusterReach.Reached(Overview(described)));
        }
        catch (KafkaException ex)
        {
            // The account's refusal (e.g. SaslAuthenticationFailed) or the error of reaching the
            // brokers accumulated while trying (if the administrative call only reported the
            // timeout): the best explanation, even if it is not the precise cause.
            return (client, ClusterReach.Refused(errors.Refusal(ex.Error)));
        }
        catch (TimeoutException)
        {
            return (client, ClusterReach.Refused(errors.Refusal(null)));
        }
        catch
        {
            LetGo(client);
            throw;
        }
    }

    /// <summary>
    /// Releases an administrative client whose connection has been abandoned (the reachability test
    /// or a failed verification) and the local proxy that carried it. The release runs in the
    /// background.
    /// </summary>
    private void LetGo(IAdminClient client, BrokerAddressProxy proxy)
    {
        if (proxy is null)
        {
            LetGo(client);
            return;
        }

        // With a proxy, the client is disposed before the proxy, so the client's connections close
        // while the proxy is still there to carry them. Both run on the thread pool, and nothing
        // waits for them: the test or the failed open has already answered.
        _ = Task.Run(async () =>
        {
            try
            {
                client?.Dispose();
            }
            catch (Exception failed) when (failed is KafkaException or ObjectDisposedException)
            {
                ClientNotLetGo(_log, failed);
            }

            await proxy.DisposeAsync().ConfigureAwait(false);
        });
    }

    private void LetGo(IAdminClient client)
    {
        if (client is null)
        {
            return;
        }

        _ = Task.Run(() =>
        {
            try
            {
                client.Dispose();
            }
            catch (Exception failed) when (failed is KafkaException or ObjectDisposedException)
            {
                ClientNotLetGo(_log, failed);
            }
        });
    }

    /// <summary>Reduces librdkafka's answer to the model of an open cluster.</summary>
    private static ClusterOverview Overview(DescribeClusterResult described)
    {
        var brokers = new List<Broker>();
        brokers.AddRange(described.Nodes.Select(node => new Broker
        {
            Id = node.Id,
            Host = node.Host,
            Port = node.Port,
            Rack = string.IsNullOrEmpty(node.Rack) ? null : node.Rack,
        }));
        // A missing cluster id becomes an empty string, so the overview always carries a non-null
        // id. A description naming no controller leaves ControllerId null; ControllerAsync turns
        // that into a refusal.
        return new ClusterOverview
        {
            ClusterId = described.ClusterId ?? string.Empty,
            Brokers = brokers,
            ControllerId = described.Controller?.Id,
        };
    }

    /// <summary>
    /// Maps the library's severity to the log level of this gateway's handlers.
    /// </summary>
    private static LogLevel LevelOf(SyslogLevel level) => level switch
    {
        SyslogLevel.Emergency or SyslogLevel.Alert or SyslogLevel.Critical => LogLevel.Critical,
        SyslogLevel.Error => LogLevel.Error,
        SyslogLevel.Warning => LogLevel.Warning,
        SyslogLevel.Notice or SyslogLevel.Info => LogLevel.Information,
        _ => LogLevel.Debug,
    };

    /// <summary>
    /// Replaces the password, the key passphrase and the client secret with <c>***</c> in the text
    /// that leaves for the log, because librdkafka, a proxy or an intermediary can repeat them in an
    /// authentication error.
    /// </summary>
    private static string Masked(string text, ClusterAccess access)
    {
        // Each non-empty secret is replaced wherever it appears. Empty or null secrets are
        // skipped, because String.Replace throws on an empty search value. For example, "bad
        // password abc" with the password "abc" becomes "bad password ***".
        foreach (var secret in new[] { access.Password, access.KeyPassword, access.ClientSecret })
        {
            if (!string.IsNullOrEmpty(secret))
            {
                // Matching is ordinal: a secret is masked only where it appears exactly, case and
                // all.
                text = text.Replace(secret, "***", StringComparison.Ordinal);
            }
        }

        return text;
    }

    [LoggerMessage(Message = "librdkafka {Facility} [{Name}]: {Line}")]
    private static partial void ClientLogged(ILogger log, LogLevel level, string facility, string name, string line);

    [LoggerMessage(Message = "librdkafka reported {Code}: {Reason}")]
    private static partial void ClientFailed(ILogger log, LogLevel level, ErrorCode code, string reason);

    [LoggerMessage(Level = LogLevel.Warning, Message = "A client of Kafka could not be let go.")]
    private static partial void ClientNotLetGo(ILogger log, Exception failed);
}
