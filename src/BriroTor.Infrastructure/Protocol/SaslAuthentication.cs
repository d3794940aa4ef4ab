using BriroTor.Application.Clusters;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>
/// The SASL of a connection, over the framing of KIP-152: a SaslHandshake that names
/// the mechanism, then SaslAuthenticate rounds that carry its tokens.
/// </summary>
internal static class SaslAuthentication
{
    public const string Gssapi = "GSSAPI";

    /// <summary>The name a mechanism carries as the broker names it.</summary>
    public static string MechanismOf(ConnectionSecurity security) =>
        security.Mechanism is {} mechanism ? mechanism switch
        {
            SaslMechanism.Plain => "PLAIN",
            SaslMechanism.ScramSha256 => "SCRAM-SHA-256",
            SaslMechanism.ScramSha512 => "SCRAM-SHA-512",
            // OAUTHBEARER and AWS_MSK_IAM both travel as OAUTHBEARER — it is
            // the token that differs, and that is not in the handshake.
            SaslMechanism.AwsMskIam or SaslMechanism.OAuthBearer => "OAUTHBEARER",
            SaslMechanism.Gssapi => Gssapi,
            _ => throw new ArgumentOutOfRangeException(nameof(security), security.Mechanism,
                "The mechanism is not one Garvotec knows."),
        } : throw new ArgumentOutOfRangeException(nameof(security), security.Mechanism,
            "The mechanism is not one Garvotec knows.");

    /// <summary>Authenticates a connection that has asked for nothing.</summary>
    public static async Task AuthenticateAsync(
        BrokerConnection connection, BrokerApiVersions versions, ClusterAccess access,
        OAuthBearerTokens tokens, CancellationToken cancellationToken)
    {
        // Throws before anything is sent when no mechanism is set or it is unknown, so the broker
        // never sees a handshake for a method the client cannot carry out.
        var mechanism = MechanismOf(access.Security);
        if (access.Security.Mechanism is SaslMechanism.Gssapi)
            throw new ProtocolRefusal(ProtocolErrors.MechanismUnsupported(mechanism));
        await HandshakeAsync(connection, versions, mechanism, cancellationToken).ConfigureAwait(false);
        var version = ProtocolVersions.Choose(versions, KafkaApi.SaslAuthenticate);
        var exchange = new Exchange(connection, version);
        // This switches on the domain mechanism and not the wire name, so AWS_MSK_IAM and
        // OAUTHBEARER both fall to the token branch; GSSAPI is refused before the handshake.
        switch (access.Security.Mechanism)
        {
            case SaslMechanism.Plain:
                // The SASL/PLAIN token is authzid NUL username NUL password with the authzid left
                // empty; a null username or password interpolates as empty.
                await exchange.SendAsync(
                    System.Text.Encoding.UTF8.GetBytes($"\0{access.Security.Username}\0{access.Password}"),
                    cancellationToken).ConfigureAwait(false);
                break;

            case SaslMechanism.ScramSha256 or SaslMechanism.ScramSha512:
                // Null credentials become empty strings so the exchange still runs and the broker
                // is the one to refuse them.
                var scram = new ScramClient(
                    access.Security.Mechanism is SaslMechanism.ScramSha512
                        ? System.Security.Cryptography.HashAlgorithmName.SHA512
                        : System.Security.Cryptography.HashAlgorithmName.SHA256,
                    access.Security.Username ?? string.Empty,
                    access.Password ?? string.Empty);
                // Two rounds: the client-first gets the server-first back, and the client-final
                // gets the server-final, which carries the signature that Verify checks.
                var serverFirst = await exchange.SendAsync(scram.First(), cancellationToken).ConfigureAwait(false);
                var serverFinal = await exchange.SendAsync(scram.Final(serverFirst), cancellationToken)
                    .ConfigureAwait(false);
                // Verify throws unless the server proves it holds the same salted password, so a
                // correct-looking success code alone never completes SCRAM here.
                scram.Verify(serverFinal);
                break;

            default:
                var token = await tokens.TokenAsync(access, cancellationToken).ConfigureAwait(false);
                var bearer = BearerMessage(token, access.Security.OAuth?.Extensions);
                var challenge = await exchange.SendAsync(System.Text.Encoding.UTF8.GetBytes(bearer),
                    cancellationToken).ConfigureAwait(false);
                // An empty answer to the bearer message means the broker accepted the token.
                if (challenge.Length > 0)
                {
                    // A challenge after the token is the broker's way of putting the
                    // reason for a refusal on the wire: the client answers it with the
                    // single byte that ends the exchange, and the credential is refused.
                    await exchange.SendAsync(new byte[] { 1 }, cancellationToken).ConfigureAwait(false);
                    throw new ProtocolRefusal(ClusterErrors.CredentialsRefused(
                        System.Text.Encoding.UTF8.GetString(challenge)));
                }
                break;
        }
    }

    /// <summary>The GS2 message of OAUTHBEARER — RFC 7628's, not the SASL/PLAIN token.</summary>
    internal static string BearerMessage(string token, string? extensions)
    {
        // Empty entries and surrounding blanks in the list are not extensions.
        var parts = (extensions ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var message = new System.Text.StringBuilder("n,,\u0001auth=Bearer ").Append(token).Append('\u0001');
        foreach (var part in parts)
            message.Append(part).Append('\u0001');
        // The extra 0x01 closes the message, giving the double separator that ends the list.
        return message.Append('\u0001').ToString();
    }

    private static async Task HandshakeAsync(
        BrokerConnection connection, BrokerApiVersions versions, string mechanism, CancellationToken cancellationToken)
    {
        var version = ProtocolVersions.Choose(versions, KafkaApi.SaslHandshake);
        var body = await connection.SendAsync(KafkaApi.SaslHandshake, version,
            body => KafkaWire.WriteString(body, mechanism), cancellationToken).ConfigureAwait(false);
        var reader = new System.Buffers.SequenceReader<byte>(new System.Buffers.ReadOnlySequence<byte>(body));
        var code = KafkaWire.ReadInt16(ref reader);
        // Code 33 is singled out so an unsupported mechanism is reported apart from other
        // handshake failures.
        if (code == KafkaErrorCodes.UnsupportedSaslMechanism)
            throw new ProtocolRefusal(ProtocolErrors.MechanismUnsupported(mechanism));
        if (code != KafkaErrorCodes.None)
            throw new ProtocolRefusal(ClusterErrors.Failed(
                $"The broker answered SaslHandshake with {KafkaErrorCodes.NameOf(code)}."));
    }

    /// <summary>The SaslAuthenticate rounds of one connection, in the framing its version asks for.</summary>
    private sealed class Exchange(BrokerConnection connection, short version)
    {
        /// <summary>
        /// Flexible versions use compact lengths and a tagged-field section, so reading and writing
        /// both branch on this.
        /// </summary>
        private readonly bool _flexible = ProtocolVersions.IsFlexible(KafkaApi.SaslAuthenticate, version);

        /// <summary>Sends one round and returns the token the broker sent back.</summary>
        public async Task<byte[]> SendAsync(byte[] bytes, CancellationToken cancellationToken)
        {
            var body = await connection.SendAsync(KafkaApi.SaslAuthenticate, version,
                body => Write(body, bytes), cancellationToken).ConfigureAwait(false);
            var reader = new System.Buffers.SequenceReader<byte>(new System.Buffers.ReadOnlySequence<byte>(body));
            var code = KafkaWire.ReadInt16(ref reader);
            // The message is read even on success because the answer bytes come after it in the
            // body.
            var message = _flexible ? KafkaWire.ReadCompactNullableString(ref reader) : KafkaWire.ReadNullableString(ref reader);
            var answer = _flexible ? KafkaWire.ReadCompactBytes(ref reader) : KafkaWire.ReadBytes(ref reader);
            return code switch
            {
                KafkaErrorCodes.None => answer,
                KafkaErrorCodes.SaslAuthenticationFailed => throw new ProtocolRefusal(
                    ClusterErrors.CredentialsRefused(message ?? KafkaErrorCodes.NameOf(code))),
                _ => throw new ProtocolRefusal(ClusterErrors.Failed(
                    message ?? $"The broker answered SaslAuthenticate with {KafkaErrorCodes.NameOf(code)}.")),
            };
        }

        private void Write(System.Buffers.IBufferWriter<byte> body, byte[] bytes)
        {
            if (_flexible)
            {
                KafkaWire.WriteCompactBytes(body, bytes);
                // Flexible requests must end with a tagged-field section, here empty.
                KafkaWire.WriteEmptyTaggedFields(body);
            }
            else
                KafkaWire.WriteBytes(body, bytes);
        }
    }
}
