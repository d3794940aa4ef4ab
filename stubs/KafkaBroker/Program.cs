// Stands in for a Kafka broker: starts the three brokers of the stand-in cluster and prints a ready line.
using KafkaBroker;

BrokerOptions options;
try
{
    options = BrokerOptions.Parse(args);
}
catch (Exception e) when (e is ArgumentException or FormatException)
{
    Console.Error.WriteLine(e.Message);
    return 2;
}

var cluster = new Cluster(options);
var tokens = new TokenIssuer(options);
var certificate = options.CaFile is { } caFile ? Certificates.Make(caFile) : null;

var handlers = new Dictionary<ApiKey, Handler>();
ClusterRequests.Register(handlers);
DataRequests.Register(handlers);
TopicRequests.Register(handlers);
GroupRequests.Register(handlers);
SaslServer.Register(handlers, options, tokens);

var listeners = new List<BrokerListener>();
foreach (var (kind, ports) in options.Listeners)
{
    var ofKind = cluster.Brokers.Select((id, i) => new BrokerListener(cluster, id, kind, ports[i], certificate)).ToList();
    ofKind.ForEach(l => l.Start());
    var bound = ofKind.ToDictionary(l => l.BrokerId, l => l.Port);
    ofKind.ForEach(l => l.Ports = bound);
    listeners.AddRange(ofKind);
}
if (options.TokenPort is { } tokenPort) tokens.Start(tokenPort);

var ready = listeners.GroupBy(l => l.Kind)
    .Select(g => $"{g.Key.ToString().Replace("Sasl", "sasl_").ToLowerInvariant()}={string.Join(',', g.Select(l => $"127.0.0.1:{l.Port}"))}")
    .ToList();
if (options.TokenPort is not null) ready.Add($"token=http://127.0.0.1:{tokens.Port}/token");
Console.WriteLine($"KafkaBroker ready cluster={cluster.Id} controller={options.Controller} {string.Join(' ', ready)}");

var serving = Task.WhenAll(listeners.Select(l => l.RunAsync(handlers)));
if (options.ExitWithStdin) await Task.WhenAny(serving, Console.In.ReadToEndAsync());
else await serving;
return 0;
