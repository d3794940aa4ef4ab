/*
 * Runs the client side of one SCRAM exchange. First sends an escaped username and a nonce. Final
 * reads the server's reply, derives the salted password, and returns the proof. Verify then checks
 * the server's closing signature. The calls must come in that order on one instance, because Final
 * stores the signature that Verify compares against, and Verify called before Final always
 * refuses. An error field or a malformed reply becomes a credentials refusal.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using BriroTor.Domain.Clusters;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>
/// One round of SCRAM (RFC 5802), from the client's side.
/// </summary>
internal sealed class ScramClient
{
    /// <summary>
    /// A server-first message asking for fewer PBKDF2 iterations than this is refused in Final
    /// before any key is derived.
    /// </summary>
    public const int MinimumIterations = 4096;
    private readonly HashAlgorithmName _hash;
    private readonly string _password;
    private readonly string _nonce;
    private readonly string _firstBare;
    private byte[]? _serverSignature;

    public ScramClient(HashAlgorithmName hash, string username, string password, string? nonce = null)
    {
        _hash = hash;
        _password = password;
        // A nonce passed by the caller replaces the random one; 24 random bytes encode as 32
        // base64 characters.
        _nonce = nonce ?? Convert.ToBase64String(RandomNumberGenerator.GetBytes(24));
        // The GS2 header has no authzid — the credential is already the identity,
        // so the client names it with 'n=' (RFC 5802, section 7).
        _firstBare = $"n=" + Escaped(username) + ",r=" + _nonce;
    }

    /// <summary>The client-first-message.</summary>
    public byte[] First() => Encoding.UTF8.GetBytes("n,," + _firstBare);

    /// <summary>The client-final-message, once the server-first-message has been read.</summary>
    public byte[] Final(byte[] serverFirst)
    {
        var message = Encoding.UTF8.GetString(serverFirst);
        var fields = Fields(message);
        if (fields.TryGetValue('e', out var error))
            throw Refused(error);

        // The nonce the server echoes has to extend the one the client gave.
        if (!fields.TryGetValue('r', out var nonce) || !nonce.StartsWith(_nonce, StringComparison.Ordinal) || nonce.Length == _nonce.Length
            || !fields.TryGetValue('s', out var salt) || !fields.TryGetValue('i', out var count)
            || !int.TryParse(count, NumberStyles.None, CultureInfo.InvariantCulture, out var iterations))
            throw Refused("The first message of the server does not carry on the exchange of SCRAM.");
        if (iterations < MinimumIterations)
            throw Refused(
                $"The server asks for {iterations} iterations, fewer than {MinimumIterations}.");

        // The length is also the PBKDF2 output size, so the salted password, client key and
        // signature all have the same length for the XOR below.
        var hashLength = HashLength();
        var salted = Rfc2898DeriveBytes.Pbkdf2(
            Encoding.UTF8.GetBytes(_password), Convert.FromBase64String(salt), iterations, _hash, hashLength);
        var clientKey = CryptographicOperations.HmacData(_hash, salted, "Client Key"u8);
        var storedKey = CryptographicOperations.HashData(_hash, clientKey);
        var withoutProof = "c=biws,r=" + nonce; // The header 'n,,' in base64.
        // AuthMessage joins client-first-bare, the whole server-first message and the client-final
        // without proof, so both sides sign the same text; any change to one part breaks the
        // proof.
        var authMessage = Encoding.UTF8.GetBytes($"{_firstBare},{message},{withoutProof}");
        var signature = CryptographicOperations.HmacData(_hash, storedKey, authMessage);
        // The proof is ClientKey XOR HMAC(StoredKey, AuthMessage); the server recovers ClientKey
        // from it and checks its hash against its stored key.
        var proof = new byte[hashLength];
        for (var i = 0; i < hashLength; i++)
            proof[i] = (byte)(clientKey[i] ^ signature[i]);
        var serverKey = CryptographicOperations.HmacData(_hash, salted, "Server Key"u8);
        // Kept for Verify, since a server that holds the credential sends this same value back.
        _serverSignature = CryptographicOperations.HmacData(_hash, serverKey, authMessage);
        return Encoding.UTF8.GetBytes((withoutProof + ",p=") + Convert.ToBase64String(proof));
    }

    /// <summary>Checks that the broker knows the credential, by the signature it sends last.</summary>
    public void Verify(byte[] serverFinal)
    {
        var fields = Fields(Encoding.UTF8.GetString(serverFinal));
        if (fields.TryGetValue('e', out var error))
            throw Refused(error);
        // FixedTimeEquals returns false on differing lengths, and its time does not depend on
        // where the bytes differ.
        if (_serverSignature is null || !fields.TryGetValue('v', out var written)
            || !TryBase64(written, out var signature)
            || !CryptographicOperations.FixedTimeEquals(signature, _serverSignature))
            throw Refused(
                "The signature of the server of SCRAM is not the one of the credential: the broker does not know it.");
    }

    /// <summary>
    /// 64 bytes for SHA-512 and 32 for any other hash, matching the HMAC output of the two hashes
    /// SaslAuthentication picks.
    /// </summary>
    private int HashLength() => _hash == HashAlgorithmName.SHA512 ? 64 : 32;

    private static ProtocolRefusal Refused(string detail) =>
        new(ClusterErrors.CredentialsRefused(detail));

    /// <summary>'=' and ',' in a username are escaped, as SCRAM asks.</summary>
    private static string Escaped(string username) =>
        username.Replace("=", "=3D", StringComparison.Ordinal)
                .Replace(",", "=2C", StringComparison.Ordinal);

    private static Dictionary<char, string> Fields(string message)
    {
        var fields = new Dictionary<char, string>();
        foreach (var part in message.Split(','))
        {
            // Parts shorter than two characters or without '=' second are skipped, and a repeated
            // key keeps its first value, so "r=a,r=b" gives r=a. Later '=' signs stay in the
            // value, so "v=abc==" gives "abc==".
            if (part.Length >= 2 && part[1] == '=')
                fields.TryAdd(part[0], part[2..]);
        }
        return fields;
    }

    private static bool TryBase64(string written, out byte[] bytes)
    {
        try
        {
            // Malformed base64 yields false and an empty array, so Verify refuses instead of
            // letting a FormatException escape.
            bytes = Convert.FromBase64String(written);
            return true;
        }
        catch (FormatException)
        {
            bytes = Array.Empty<byte>();
            return false;
        }
    }
}
