// Stands in for a Kafka broker: SaslHandshake and SaslAuthenticate, with PLAIN, SCRAM-SHA-256/512 and OAUTHBEARER.
using System.Security.Cryptography;
using System.Text;

namespace KafkaBroker;

/// <summary>The server side of one SASL exchange on a connection.</summary>
internal sealed class SaslServer(string mechanism, BrokerOptions options, TokenIssuer tokens)
{
    public static readonly string[] Mechanisms = ["PLAIN", "SCRAM-SHA-256", "SCRAM-SHA-512", "OAUTHBEARER"];

    /// <summary>
    /// Always 4096, where Kafka takes the iteration count from each user's stored credential.
    /// </summary>
    private const int Iterations = 4096;
    private string? _user, _firstBare, _serverFirst, _nonce;
    private bool _refused;

    public static void Register(Dictionary<ApiKey, Handler> handlers, BrokerOptions options, TokenIssuer tokens)
    {
        handlers[ApiKey.SaslHandshake] = r =>
        {
            var asked = r.Body.String();
            var known = r.Connection.Listener.Sasl && Mechanisms.Contains(asked);
            if (known) r.Connection.Sasl = new SaslServer(asked, options, tokens);
            var error = !r.Connection.Listener.Sasl ? Errors.IllegalSaslState : known ? Errors.None : Errors.UnsupportedSaslMechanism;
            return Task.FromResult<byte[]?>(r.Answer().Int16(error).Strings(Mechanisms).ToArray());
        };
        handlers[ApiKey.SaslAuthenticate] = r =>
        {
            var input = r.Body.Bytes();
            var (error, message, output) = r.Connection.Sasl is { } sasl && !r.Connection.Authenticated
                ? sasl.Step(input, r.Connection)
                : (Errors.IllegalSaslState, "No SASL handshake before SaslAuthenticate.", []);
            var w = r.Answer().Int16(error).String(message).Bytes(output);
            if (r.Version >= 1) w.Int64(0);
            return Task.FromResult<byte[]?>(w.Tags().ToArray());
        };
    }

    /// <summary>One round: the error, its message and the bytes for the client; marks the connection once it is through.</summary>
    private (short Error, string? Message, byte[] Output) Step(byte[] input, Connection connection)
    {
        var text = Encoding.UTF8.GetString(input);
        var failed = (Errors.SaslAuthenticationFailed, $"Authentication failed during authentication due to invalid credentials with SASL mechanism {mechanism}", Array.Empty<byte>());
        switch (mechanism)
        {
            case "PLAIN":
                var parts = text.Split('\0');
                // The authorization id in parts[0] is ignored, where Kafka refuses one that
                // differs from the user name.
                if (parts.Length != 3 || !options.Users.TryGetValue(parts[1], out var password) || password != parts[2]) return failed;
                return Through(connection, parts[1], []);

            case "OAUTHBEARER":
                if (_refused) return (Errors.SaslAuthenticationFailed, "Authentication failed: the token is not valid.", []);
                var token = text.Split('\u0001').FirstOrDefault(p => p.StartsWith("auth=Bearer ", StringComparison.Ordinal))?["auth=Bearer ".Length..];
                if (token is not null && tokens.Validate(token) is { } principal) return Through(connection, principal, []);
                _refused = true;
                return (Errors.None, null, Encoding.UTF8.GetBytes("{\"status\":\"invalid_token\"}"));

            default:
                return _firstBare is null ? ScramFirst(text, failed) : ScramFinal(text, connection, failed);
        }
    }

    private static (short, string?, byte[]) Through(Connection connection, string principal, byte[] output)
    {
        connection.Authenticated = true;
        connection.Principal = principal;
        return (Errors.None, null, output);
    }

    private HashAlgorithmName Hash => mechanism == "SCRAM-SHA-512" ? HashAlgorithmName.SHA512 : HashAlgorithmName.SHA256;

    private (short, string?, byte[]) ScramFirst(string text, (short, string?, byte[]) failed)
    {
        // gs2-header "n,," (or with an authzid) then the client-first-message-bare.
        var comma = text.IndexOf(',', text.IndexOf(',') + 1);
        _firstBare = text[(comma + 1)..];
        var fields = Fields(_firstBare);
        _user = fields.GetValueOrDefault('n')?.Replace("=2C", ",").Replace("=3D", "=");
        if (_user is null || !options.Users.ContainsKey(_user) || !fields.TryGetValue('r', out var clientNonce)) return failed;
        _nonce = clientNonce + Convert.ToBase64String(RandomNumberGenerator.GetBytes(18));
        _serverFirst = $"r={_nonce},s={Convert.ToBase64String(Salt(_user))},i={Iterations}";
        return (Errors.None, null, Encoding.UTF8.GetBytes(_serverFirst));
    }

    private (short, string?, byte[]) ScramFinal(string text, Connection connection, (short, string?, byte[]) failed)
    {
        var proofAt = text.LastIndexOf(",p=", StringComparison.Ordinal);
        if (proofAt < 0 || Fields(text).GetValueOrDefault('r') != _nonce) return failed;
        var withoutProof = text[..proofAt];
        var proof = Convert.FromBase64String(text[(proofAt + 3)..]);
        var length = Hash == HashAlgorithmName.SHA512 ? 64 : 32;
        var salted = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(options.Users[_user!]), Salt(_user!), Iterations, Hash, length);
        var storedKey = CryptographicOperations.HashData(Hash, CryptographicOperations.HmacData(Hash, salted, "Client Key"u8));
        var authMessage = Encoding.UTF8.GetBytes($"{_firstBare},{_serverFirst},{withoutProof}");
        var signature = CryptographicOperations.HmacData(Hash, storedKey, authMessage);
        if (proof.Length != length) return failed;
        var clientKey = proof.Zip(signature, (p, s) => (byte)(p ^ s)).ToArray();
        if (!CryptographicOperations.FixedTimeEquals(CryptographicOperations.HashData(Hash, clientKey), storedKey)) return failed;
        var serverKey = CryptographicOperations.HmacData(Hash, salted, "Server Key"u8);
        return Through(connection, _user!, Encoding.UTF8.GetBytes("v=" + Convert.ToBase64String(CryptographicOperations.HmacData(Hash, serverKey, authMessage))));
    }

    /// <summary>A user's salt: fixed for the process, as a broker keeps one per stored credential.</summary>
    private byte[] Salt(string user) => SHA256.HashData(Encoding.UTF8.GetBytes(user + "\0" + options.ClusterId))[..16];

    private static Dictionary<char, string> Fields(string message) =>
        message.Split(',').Where(p => p.Length >= 2 && p[1] == '=').GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.First()[2..]);
}
