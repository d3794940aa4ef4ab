using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Connections;
using Microsoft.Extensions.Logging;

namespace BriroTor.Infrastructure.Tunnels;

/// <summary>
/// Carries a cluster's brokers to local ports: one listener on 127.0.0.1 for each broker, each
/// relaying what it accepts to that broker through the connector. The client library only ever
/// learns the local ports: the broker addresses in the answers that name brokers (Metadata,
/// FindCoordinator, DescribeCluster) are rewritten to the listener of each, a new one started for
/// a broker first named there. The proxy owns the connector and lets it go with itself.
/// </summary>
internal sealed partial class BrokerAddressProxy : IDisposable, IAsyncDisposable
{
    private const string LocalHost = "127.0.0.1";

    /// <summary>A frame longer than this is not one of Kafka, and ends the relay.</summary>
    private const int MaximumFrame = 1_024 * 1_024 * 1_024;

    private readonly IBrokerConnector _connector;
    private readonly ILogger _log;
    private readonly CancellationTokenSource _closing = new();
    private readonly Lock _turn = new();
    /// <summary>The listener of each broker, by the address the cluster gave it.</summary>
    private readonly Dictionary<BrokerAddress, TcpListener> _listeners = new();
    /// <summary>The relayed connections still open, closed with the proxy.</summary>
    private readonly ConcurrentDictionary<Stream, byte> _open = new();
    private bool _disposed;

    private BrokerAddressProxy(IBrokerConnector connector, ILogger log)
    {
        _connector = connector;
        _log = log;
    }

    /// <summary>The local bootstrap: one listener for each bootstrap server, in their order.</summary>
    public BootstrapServers Bootstrap { get; private set; } = null!;

    /// <summary>The local port of every listener started so far.</summary>
    public IReadOnlyList<int> Ports
    {
        get
        {
            using var scope = _turn.EnterScope();
            return [.. _listeners.Values.Select(listener => ((IPEndPoint)listener.LocalEndpoint).Port)];
        }
    }

    /// <summary>Starts a listener for each bootstrap server.</summary>
    /// <exception cref="SocketException">No local port could be bound.</exception>
    public static BrokerAddressProxy Start(IBrokerConnector connector, BootstrapServers servers, ILogger log)
    {
        ArgumentNullException.ThrowIfNull(connector);
        ArgumentNullException.ThrowIfNull(servers);
        ArgumentNullException.ThrowIfNull(log);

        var proxy = new BrokerAddressProxy(connector, log);
        try
        {
            var local = string.Join(',', servers.Servers.Select(server =>
                $"{LocalHost}:{proxy.PortOf(BrokerAddress.OfServer(server))}"));
            // Local addresses are always valid bootstrap servers.
            BootstrapServers.TryParse(local, out var bootstrap, out _);
            proxy.Bootstrap = bootstrap!;
            return proxy;
        }
        catch
        {
            // The connector stays the caller's to let go when the proxy never stood.
            proxy.StopListening();
            throw;
        }
    }

    /// <summary>Lets a connector go that no proxy took, in the background: closing a tunnel waits on the network.</summary>
    public static void LetGo(IBrokerConnector connector)
    {
        ArgumentNullException.ThrowIfNull(connector);
        _ = Task.Run(async () =>
        {
            if (connector is IAsyncDisposable closing)
            {
                await closing.DisposeAsync().ConfigureAwait(false);
            }
            else
            {
                (connector as IDisposable)?.Dispose();
            }
        });
    }

    public void Dispose()
    {
        if (StopListening())
        {
            (_connector as IDisposable)?.Dispose();
        }
    }

    public async ValueTask DisposeAsync()
    {
        if (!StopListening())
        {
            return;
        }

        if (_connector is IAsyncDisposable closing)
        {
            await closing.DisposeAsync().ConfigureAwait(false);
        }
        else
        {
            (_connector as IDisposable)?.Dispose();
        }
    }

    /// <summary>Stops every listener and closes every relayed connection; false when already stopped.</summary>
    private bool StopListening()
    {
        TcpListener[] listeners;
        using (_turn.EnterScope())
        {
            if (_disposed)
            {
                return false;
            }

            _disposed = true;
            listeners = [.. _listeners.Values];
        }

        _closing.Cancel();
        foreach (var listener in listeners)
        {
            listener.Dispose();
        }

        foreach (var stream in _open.Keys)
        {
            stream.Dispose();
        }

        return true;
    }

    /// <summary>The local port of a broker's listener, started when the broker has none yet.</summary>
    private int PortOf(BrokerAddress broker)
    {
        using var scope = _turn.EnterScope();
        ObjectDisposedException.ThrowIf(_disposed, this);
        if (!_listeners.TryGetValue(broker, out var listener))
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _listeners[broker] = listener;
            _ = AcceptAsync(listener, broker);
        }

        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    private async Task AcceptAsync(TcpListener listener, BrokerAddress broker)
    {
        while (!_closing.IsCancellationRequested)
        {
            Socket accepted;
            try
            {
                accepted = await listener.AcceptSocketAsync(_closing.Token).ConfigureAwait(false);
            }
            catch (Exception ended) when (ended is OperationCanceledException or ObjectDisposedException or SocketException)
            {
                return;
            }

            accepted.NoDelay = true;
            _ = RelayAsync(new NetworkStream(accepted, ownsSocket: true), broker);
        }
    }

    /// <summary>Relays one client connection to its broker through the connector, both ways, until either ends.</summary>
    private async Task RelayAsync(Stream client, BrokerAddress broker)
    {
        _open[client] = 0;
        Stream? upstream = null;
        try
        {
            upstream = await _connector.ConnectAsync(broker.Host, broker.Port, _closing.Token).ConfigureAwait(false);
            _open[upstream] = 0;
            // What each request asked, by correlation id, so its answer can be read.
            var asked = new ConcurrentDictionary<int, (short Api, short Version)>();
            using var ending = CancellationTokenSource.CreateLinkedTokenSource(_closing.Token);
            var requests = PumpAsync(client, upstream, frame => Requested(frame, asked), ending.Token);
            var answers = PumpAsync(upstream, client, frame => Answered(frame, asked), ending.Token);
            await Task.WhenAny(requests, answers).ConfigureAwait(false);
            await ending.CancelAsync().ConfigureAwait(false);
        }
        catch (Exception failed) when (failed is IOException or SocketException or InvalidDataException
                                           or OperationCanceledException or ObjectDisposedException)
        {
            RelayFailed(_log, broker.ToString(), failed);
        }
        finally
        {
            _open.TryRemove(client, out _);
            await client.DisposeAsync().ConfigureAwait(false);
            if (upstream is not null)
            {
                _open.TryRemove(upstream, out _);
                await upstream.DisposeAsync().ConfigureAwait(false);
            }
        }
    }

    /// <summary>Copies whole frames from one side to the other, each passed through <paramref name="relay"/>.</summary>
    private async Task PumpAsync(Stream from, Stream to, Func<byte[], byte[]> relay, CancellationToken cancellationToken)
    {
        try
        {
            while (await FrameAsync(from, cancellationToken).ConfigureAwait(false) is { } frame)
            {
                await to.WriteAsync(relay(frame), cancellationToken).ConfigureAwait(false);
                await to.FlushAsync(cancellationToken).ConfigureAwait(false);
            }
        }
        catch (Exception failed) when (failed is IOException or SocketException or InvalidDataException
                                           or OperationCanceledException or ObjectDisposedException)
        {
            if (!cancellationToken.IsCancellationRequested)
            {
                RelayFailed(_log, "a broker", failed);
            }
        }
    }

    /// <summary>One frame with its size prefix, or null when the stream ended between frames.</summary>
    private static async Task<byte[]?> FrameAsync(Stream from, CancellationToken cancellationToken)
    {
        var size = new byte[4];
        if (await from.ReadAtLeastAsync(size, 4, throwOnEndOfStream: false, cancellationToken).ConfigureAwait(false) < 4)
        {
            return null;
        }

        var length = BinaryPrimitives.ReadInt32BigEndian(size);
        if (length is < 4 or > MaximumFrame)
        {
            throw new InvalidDataException($"A frame of {length} bytes is not one of Kafka.");
        }

        var frame = new byte[4 + length];
        size.CopyTo(frame, 0);
        await from.ReadExactlyAsync(frame.AsMemory(4), cancellationToken).ConfigureAwait(false);
        return frame;
    }

    /// <summary>Notes the API and version of a request by its correlation id; the request itself passes unchanged.</summary>
    private static byte[] Requested(byte[] frame, ConcurrentDictionary<int, (short Api, short Version)> asked)
    {
        if (frame.Length >= 12)
        {
            asked[BinaryPrimitives.ReadInt32BigEndian(frame.AsSpan(8))] =
                (BinaryPrimitives.ReadInt16BigEndian(frame.AsSpan(4)), BinaryPrimitives.ReadInt16BigEndian(frame.AsSpan(6)));
        }

        return frame;
    }

    /// <summary>An answer naming brokers, with each broker's address replaced by its listener's.</summary>
    private byte[] Answered(byte[] frame, ConcurrentDictionary<int, (short Api, short Version)> asked)
    {
        if (!asked.TryRemove(BinaryPrimitives.ReadInt32BigEndian(frame.AsSpan(4)), out var request))
        {
            return frame;
        }

        var (api, version) = ((KafkaApi)request.Api, request.Version);
        Func<BrokerAddress, BrokerAddress> relocate =
            broker => new BrokerAddress { Host = LocalHost, Port = PortOf(broker) };
        return api switch
        {
            KafkaApi.Metadata => Metadata(new AnswerRewrite(frame, version >= 9, relocate), version),
            KafkaApi.FindCoordinator => Coordinator(new AnswerRewrite(frame, version >= 3, relocate), version),
            KafkaApi.DescribeCluster => Cluster(new AnswerRewrite(frame, flexible: true, relocate), version),
            _ => frame,
        };
    }

    /// <summary>Metadata: the brokers array, after the header and the throttle time.</summary>
    private static byte[] Metadata(AnswerRewrite rewrite, short version)
    {
        Header(ref rewrite);
        if (version >= 3)
        {
            rewrite.Skip(4); // throttle time
        }

        for (int broker = 0, count = rewrite.Count(); broker < count; broker++)
        {
            rewrite.Skip(4); // node id
            rewrite.Broker();
            if (version >= 1)
            {
                rewrite.SkipText(); // rack
            }

            Tags(ref rewrite);
        }

        return rewrite.Finish();
    }

    /// <summary>FindCoordinator: one coordinator up to version 3, an array of them from version 4.</summary>
    private static byte[] Coordinator(AnswerRewrite rewrite, short version)
    {
        Header(ref rewrite);
        if (version == 0)
        {
            rewrite.Skip(2 + 4); // error code, node id
            rewrite.Broker();
        }
        else if (version <= 3)
        {
            rewrite.Skip(4 + 2); // throttle time, error code
            rewrite.SkipText(); // error message
            rewrite.Skip(4); // node id
            rewrite.Broker();
        }
        else
        {
            rewrite.Skip(4); // throttle time
            for (int coordinator = 0, count = rewrite.Count(); coordinator < count; coordinator++)
            {
                rewrite.SkipText(); // key
                rewrite.Skip(4); // node id
                rewrite.Broker();
                rewrite.Skip(2); // error code
                rewrite.SkipText(); // error message
                rewrite.SkipTags();
            }
        }

        return rewrite.Finish();
    }

    /// <summary>DescribeCluster: always flexible; the brokers array after the cluster's own fields.</summary>
    private static byte[] Cluster(AnswerRewrite rewrite, short version)
    {
        Header(ref rewrite);
        rewrite.Skip(4 + 2); // throttle time, error code
        rewrite.SkipText(); // error message
        if (version >= 1)
        {
            rewrite.Skip(1); // endpoint type
        }

        rewrite.SkipText(); // cluster id
        rewrite.Skip(4); // controller id
        for (int broker = 0, count = rewrite.Count(); broker < count; broker++)
        {
            rewrite.Skip(4); // broker id
            rewrite.Broker();
            rewrite.SkipText(); // rack
            if (version >= 2)
            {
                rewrite.Skip(1); // fenced
            }

            rewrite.SkipTags();
        }

        return rewrite.Finish();
    }

    /// <summary>The size prefix, the correlation id and, in a flexible answer, the header's tags.</summary>
    private static void Header(ref AnswerRewrite rewrite)
    {
        rewrite.Skip(4 + 4);
        Tags(ref rewrite);
    }

    private static void Tags(ref AnswerRewrite rewrite)
    {
        if (rewrite.Flexible)
        {
            rewrite.SkipTags();
        }
    }

    [LoggerMessage(EventId = 1, Level = LogLevel.Debug,
        Message = "A connection relayed to {Broker} through the tunnel ended.")]
    private static partial void RelayFailed(ILogger log, string broker, Exception failed);
}
