using System.Collections.Concurrent;
using Confluent.Kafka;
using BriroTor.Domain.Clusters;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>The errors one attempt to reach a cluster collected — handed to the event the client calls from its own threads, read once the attempt gave up. The whole attempt is serial: the connect and its probe belong to one task, and the teardown joins the poll task before a second connect — and therefore another attempt — may run, so this is read after the last write has joined and consulted under a lock besides, so a breach of that fails closed as an inconclusive verdict instead of a race.</summary>
internal sealed class AttemptErrors
{
    private const string TokenNotGot = "Failed to acquire SASL OAUTHBEARER token: ";

    private static readonly string[] NotReached =
    [
        "Failed to connect to ",
        "Could not connect to ",
        "Couldn't connect to ",
        "Could not resolve",
        "Resolving timed out",
        "Connection timed out",
        "Operation timed out",
        "Connection refused",
        "Recv failure",
        "Send failure",
        "Failed sending",
        "Empty reply from server",
        "SSL",
        "OpenSSL",
        "schannel",
    ];

    private readonly Lock _turn = new();
    private readonly HashSet<(ErrorCode Code, string Reason)> _seen = new();

    // Replaced by the one about to be remembered — the error the user reads is the last one of a cluster they are part-way configuring.
    private Error? _credentials;
    private Error? _tls;
    private Error? _network;

    /// <summary>Remembers an error about the establishment and tells whether this is the first time the event carried it: the cause worth a message is the one behind the repeats.</summary>
    public bool Saw(Error error)
    {
        ArgumentNullException.ThrowIfNull(error);

        using (_turn.EnterScope())
        {
            // A null reason counts as empty, so repeats differ only by code and reason text.
            var first = _seen.Add((error.Code, error.Reason ?? string.Empty));
            switch (KindOf(error.Code))
            {
                case Kind.Credentials: _credentials = error; break;
                case Kind.Tls: _tls = error; break;

                // That all brokers are down only sums up the cause that brought them down; it stands only where no other network error was seen.
                case Kind.Network:
                    // A later all-brokers-down never replaces a more specific network error, but
                    // any other network error replaces whatever was there.
                    if (error.Code != ErrorCode.Local_AllBrokersDown || _network is null)
                    {
                        _network = error;
                    }

                    break;
            }

            return first;
        }
    }

    /// <summary>The recoverable refusal for an attempt that gave up — credentials before TLS before the unreachable device, whatever the timeout reported.</summary>
    public Jalronor.Sdk.Domain.Error Refusal(Error? thrown)
    {
        using var _ = _turn.EnterScope();
        // Precedence is fixed: credentials, then TLS, then network; the thrown error counts only
        // when nothing was seen and it is of a known kind.
        var worst = _credentials ?? _tls ?? _network ?? (thrown is not null && KindOf(thrown.Code) != Kind.Other ? thrown : null);

        return worst is null
            ? ClusterErrors.TimedOut(thrown?.Reason ?? string.Empty)
            : KindOf(worst.Code) switch
            {
                Kind.Credentials => IsTheTokenEndpointNotReached(worst.Reason)
                    ? ClusterErrors.TokenEndpointUnreachable(WhyOf(worst.Reason))
                    : ClusterErrors.CredentialsRefused(WhyOf(worst.Reason)),
                Kind.Tls => ClusterErrors.TlsFailed(worst.Reason),
                _ => ClusterErrors.Unreachable(worst.Reason),
            };
    }

    /// <summary>
    /// A token failure whose cause is a transport message is about reaching the token endpoint
    /// rather than bad credentials; both checks are ordinal prefix matches.
    /// </summary>
    private static bool IsTheTokenEndpointNotReached(string reason) =>
        reason.StartsWith(TokenNotGot, StringComparison.Ordinal)
        && NotReached.Any(why => reason.AsSpan(TokenNotGot.Length).StartsWith(why, StringComparison.Ordinal));

    private static string WhyOf(string reason) =>
        reason.StartsWith(TokenNotGot, StringComparison.Ordinal) ? reason[TokenNotGot.Length..] : reason;

    private static Kind KindOf(ErrorCode code) => code switch
    {
        ErrorCode.Local_Authentication or ErrorCode.SaslAuthenticationFailed => Kind.Credentials,
        ErrorCode.Local_Ssl => Kind.Tls,
        ErrorCode.Local_Transport or ErrorCode.Local_Resolve or ErrorCode.Local_AllBrokersDown => Kind.Network,
        _ => Kind.Other,
    };

    private enum Kind { Other, Credentials, Tls, Network }
}
