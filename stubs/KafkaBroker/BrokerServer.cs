// Stands in for a Kafka broker: the listeners of the three brokers, their connections and the request framing.
using System.Buffers.Binary;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace KafkaBroker;

/// <summary>Answers one request: the answer body, or null where none is sent (a Produce with acks 0).</summary>
internal delegate Task<byte[]?> Handler(Request request);

/// <summary>One request, its version and body, and the connection it came on.</summary>
internal sealed class Request(Connection connection, ApiKey api, short version, KafkaReader body)
{
    public Connection Connection { get; } = connection;
    public Cluster Cluster => Connection.Listener.Cluster;
    public int BrokerId => Connection.Listener.BrokerId;
    public ApiKey Api { get; } = api;
    public short Version { get; } = version;
    public KafkaReader Body { get; } = body;
    public bool Flexible => ApiKeys.IsFlexible(Api, Version);
    public KafkaWriter Answer() => new(Flexible);
}

/// <summary>A broker's listener of one kind; <see cref="Ports"/> holds the ports of the same kind on every broker.</summary>
internal sealed class BrokerListener(Cluster cluster, int brokerId, ListenerKind kind, int port, X509Certificate2? certificate)
{
    private readonly TcpListener _socket = new(IPAddress.Loopback, port);

    public Cluster Cluster { get; } = cluster;
    public int BrokerId { get; } = brokerId;
    public ListenerKind Kind { get; } = kind;
    public IReadOnlyDictionary<int, int> Ports { get; set; } = new Dictionary<int, int>();
    public int Port => ((IPEndPoint)_socket.LocalEndpoint).Port;
    public bool Sasl => Kind is ListenerKind.SaslPlaintext or ListenerKind.SaslSsl;

    public void Start() => _socket.Start();

    public async Task RunAsync(IReadOnlyDictionary<ApiKey, Handler> handlers)
    {
        while (true)
        {
            var client = await _socket.AcceptTcpClientAsync().ConfigureAwait(false);
            client.NoDelay = true;
            _ = new Connection(this, client, handlers).RunAsync();
        }
    }

    public async Task<Stream> OpenAsync(TcpClient client)
    {
        Stream stream = client.GetStream();
        if (Kind is ListenerKind.Ssl or ListenerKind.SaslSsl)
        {
            var tls = new SslStream(stream);
            await tls.AuthenticateAsServerAsync(certificate!).ConfigureAwait(false);
            stream = tls;
        }
        return stream;
    }
}

/// <summary>A client's connection: requests answered one after another, as a broker does; SASL first where asked.</summary>
internal sealed class Connection(BrokerListener listener, TcpClient client, IReadOnlyDictionary<ApiKey, Handler> handlers)
{
    public BrokerListener Listener { get; } = listener;
    public SaslServer? Sasl { get; set; }
    public bool Authenticated { get; set; } = !listener.Sasl;
    public string? Principal { get; set; }
    public string? ClientId { get; private set; }

    public async Task RunAsync()
    {
        using var _ = client;
        try
        {
            await using var stream = await Listener.OpenAsync(client).ConfigureAwait(false);
            var size = new byte[4];
            while (true)
            {
                await stream.ReadExactlyAsync(size).ConfigureAwait(false);
                var frame = new byte[BinaryPrimitives.ReadInt32BigEndian(size)];
                await stream.ReadExactlyAsync(frame).ConfigureAwait(false);
                var answer = await AnswerAsync(frame).ConfigureAwait(false);
                if (answer is null) continue;
                var framed = new byte[answer.Length + 4];
                BinaryPrimitives.WriteInt32BigEndian(framed, answer.Length);
                answer.CopyTo(framed, 4);
                await stream.WriteAsync(framed).ConfigureAwait(false);
            }
        }
        catch (Exception e) when (e is IOException or InvalidDataException or ObjectDisposedException
                                      or System.Security.Authentication.AuthenticationException or SocketException)
        {
            // The client went away or broke the protocol: the connection ends, as a broker ends it.
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"Broker {Listener.BrokerId} dropped a connection: {e}");
        }
    }

    /// <summary>The answer frame (header and body) to one request frame, null where none is due.</summary>
    private async Task<byte[]?> AnswerAsync(byte[] frame)
    {
        var header = new KafkaReader(frame, 0, flexible: false);
        var api = (ApiKey)header.Int16();
        var version = header.Int16();
        var correlation = header.Int32();
        ClientId = header.NullableString(classic: true);
        if (!ApiKeys.Ranges.TryGetValue(api, out var range) || !handlers.TryGetValue(api, out var handler))
            throw new InvalidDataException($"The request kind {(short)api} is not served.");
        if (!Authenticated && api is not (ApiKey.ApiVersions or ApiKey.SaslHandshake or ApiKey.SaslAuthenticate))
            throw new InvalidDataException($"{api} before SASL authentication.");

        byte[]? body;
        var flexible = ApiKeys.IsFlexible(api, version);
        if (api == ApiKey.ApiVersions && version > range.Max)
        {
            // A newer ApiVersions than known: error 35 and the ranges, in the classic version 0 body.
            body = ApiVersionsBody(Errors.UnsupportedVersion, 0);
            flexible = false;
        }
        else if (version < range.Min || version > range.Max)
            throw new InvalidDataException($"{api} v{version} is not served.");
        else
        {
            header.Flexible = flexible;
            header.Tags();
            body = await handler(new Request(this, api, version, header)).ConfigureAwait(false);
        }
        if (body is null) return null;

        var answer = new KafkaWriter(flexible: false).Int32(correlation);
        if (flexible && api != ApiKey.ApiVersions) answer.UVarint(0);
        return answer.Raw(body).ToArray();
    }

    /// <summary>The ApiVersions body: the ranges this stand-in announces.</summary>
    public static byte[] ApiVersionsBody(short error, short version)
    {
        var w = new KafkaWriter(ApiKeys.IsFlexible(ApiKey.ApiVersions, version)).Int16(error);
        w.Array(ApiKeys.Ranges.ToList(), (w, r) => w.Int16((short)r.Key).Int16(r.Value.Min).Int16(r.Value.Max));
        if (version >= 1) w.Int32(0);
        return w.Tags().ToArray();
    }
}
