// Stands in for a Kafka broker: the command line of the stand-in.
using System.Globalization;

namespace KafkaBroker;

/// <summary>The kinds of listener a broker offers, as security.protocol names them.</summary>
internal enum ListenerKind { Plaintext, Ssl, SaslPlaintext, SaslSsl }

/// <summary>
/// The command line: one option per listener kind with three ports (brokers 1 to 3; 0 picks a free port), e.g.
/// <c>--plaintext 19092,19093,19094 --sasl-ssl 0,0,0</c>, or <c>--ports P1,P2,P3</c> followed by a bare kind option;
/// <c>--user NAME:PASSWORD</c> (PLAIN, SCRAM), <c>--oauth-client ID:SECRET</c> and <c>--token-port P</c> (the
/// client-credentials token endpoint), <c>--ca-file PATH</c> (where the CA of a TLS listener's certificate is written),
/// <c>--controller ID</c>, <c>--reassignment-seconds N</c> (how long a move that adds replicas stays ongoing),
/// <c>--log-dir-bytes N</c>, <c>--cluster-id ID</c>; <c>--exit-with-stdin</c> ends the process when its standard input
/// closes, so a test fixture that dies takes its brokers with it.
/// </summary>
internal sealed class BrokerOptions
{
    public Dictionary<ListenerKind, int[]> Listeners { get; } = [];
    public Dictionary<string, string> Users { get; } = new(StringComparer.Ordinal);
    public Dictionary<string, string> OAuthClients { get; } = new(StringComparer.Ordinal);
    public int? TokenPort { get; private set; }
    public string? CaFile { get; private set; }
    public bool ExitWithStdin { get; private set; }
    public int Controller { get; private set; } = 1;
    public TimeSpan ReassignmentTime { get; private set; } = TimeSpan.FromSeconds(10);
    public long LogDirBytes { get; private set; } = 100L * 1024 * 1024 * 1024;
    public string ClusterId { get; private set; } = Convert.ToBase64String(Guid.NewGuid().ToByteArray())[..22].Replace('+', '-').Replace('/', '_');

    public static BrokerOptions Parse(string[] args)
    {
        var options = new BrokerOptions();
        string? ports = null;
        for (var i = 0; i < args.Length; i++)
        {
            var name = args[i];
            var value = i + 1 < args.Length && !args[i + 1].StartsWith("--", StringComparison.Ordinal) ? args[++i] : null;
            string Value() => value ?? throw new ArgumentException($"{name} needs a value.");
            switch (name)
            {
                case "--ports": ports = Value(); break;
                case "--plaintext" or "--ssl" or "--sasl-plaintext" or "--sasl-ssl":
                    var kind = Enum.Parse<ListenerKind>(name[2..].Replace("-", ""), ignoreCase: true);
                    var list = (value ?? ports ?? throw new ArgumentException($"{name} needs three ports.")).Split(',').Select(int.Parse).ToArray();
                    options.Listeners[kind] = list.Length == 3 ? list : throw new ArgumentException($"{name} needs three ports.");
                    break;
                case "--user": Pair(Value(), options.Users); break;
                case "--oauth-client": Pair(Value(), options.OAuthClients); break;
                case "--token-port": options.TokenPort = int.Parse(Value(), CultureInfo.InvariantCulture); break;
                case "--ca-file": options.CaFile = Value(); break;
                case "--controller": options.Controller = int.Parse(Value(), CultureInfo.InvariantCulture); break;
                case "--reassignment-seconds": options.ReassignmentTime = TimeSpan.FromSeconds(double.Parse(Value(), CultureInfo.InvariantCulture)); break;
                case "--log-dir-bytes": options.LogDirBytes = long.Parse(Value(), CultureInfo.InvariantCulture); break;
                case "--cluster-id": options.ClusterId = Value(); break;
                case "--exit-with-stdin": options.ExitWithStdin = true; break;
                default: throw new ArgumentException($"Unknown option {name}.");
            }
        }
        if (options.Listeners.Count == 0) throw new ArgumentException("No listener: give --plaintext, --ssl, --sasl-plaintext or --sasl-ssl with three ports.");
        if (options.Listeners.Keys.Any(k => k is ListenerKind.Ssl or ListenerKind.SaslSsl) && options.CaFile is null)
            throw new ArgumentException("A TLS listener needs --ca-file.");
        if (options.Controller is < 1 or > 3) throw new ArgumentException("--controller is 1, 2 or 3.");
        return options;
    }

    private static void Pair(string value, Dictionary<string, string> into)
    {
        var colon = value.IndexOf(':');
        if (colon <= 0) throw new ArgumentException($"{value} is not NAME:SECRET.");
        into[value[..colon]] = value[(colon + 1)..];
    }
}
