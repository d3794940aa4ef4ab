/*
 * Opens an SSH session to the tunnel's host and returns either a connector that carries broker
 * connections through it or a refusal saying why. The credentials become an authentication method
 * first, so an unreadable private key is refused before anything is dialled. The host-key callback
 * checks the presented key against a pinned fingerprint or the known_hosts lines read for this
 * opening, and stores its verdict in a captured local. On failure that verdict tells an unknown or
 * changed key apart from bad credentials or an unreachable host. On success the client and key
 * pass to SshBrokerConnector, whose Dispose releases them.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Connections;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace BriroTor.Infrastructure.Tunnels;

/// <summary>
/// Opens the tunnels, by speaking SSH through the library Renci.SshNet.
/// A refused host key is not reported as such there, so the key the host
/// presents is recorded apart by the verification it invokes.
/// </summary>
public sealed partial class SshTunnels : ISshTunnels
{
    private readonly SshTunnelOptions _options;
    private readonly ILogger<SshTunnels> _log;

    public SshTunnels(IOptions<SshTunnelOptions> options, ILogger<SshTunnels> log)
    {
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(log);
        _options = options.Value;
        _log = log;
    }

    public async Task<TunnelOpening> OpenAsync(SshTunnel tunnel, SshCredentials credentials,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(tunnel);
        ArgumentNullException.ThrowIfNull(credentials);

        // A key that will not read is refused apart from the host: nothing
        // has been dialled, and the cluster is left where it was.
        PrivateKeyFile? key = null;
        AuthenticationMethod authentication;
        if (tunnel.Authentication == SshAuthentication.PrivateKey)
        {
            try
            {
                // An empty passphrase is passed as null. Any failure to read the key, other than
                // cancellation, is returned as an authentication refusal.
                key = new PrivateKeyFile(tunnel.KeyFile,
                    string.IsNullOrEmpty(credentials.KeyPassphrase) ? null : credentials.KeyPassphrase);
            }
            catch (Exception failure) when (failure is not OperationCanceledException)
            { return TunnelOpening.Refused(ClusterErrors.SshAuthenticationFailed(failure.Message)); }
            authentication = new PrivateKeyAuthenticationMethod(tunnel.Username, key);
        }
        else
        {
            authentication = new PasswordAuthenticationMethod(tunnel.Username,
                credentials.Password ?? string.Empty);
        }

        var name = KnownHosts.NameOf(tunnel.Host, tunnel.Port);
        // What is already written down, read afresh for each opening.
        var known = ReadKnownHosts();
        (HostKeyVerdict Judged, string Fingerprint)? presented = null;

        var client = new SshClient(new ConnectionInfo(tunnel.Host, tunnel.Port,
            tunnel.Username, authentication) { Timeout = _options.Timeout })
        { KeepAliveInterval = _options.KeepAlive };
        // The callback runs inside ConnectAsync. A pinned fingerprint replaces known_hosts
        // entirely: an exact ordinal match is Known, anything else Changed. Only Known sets
        // CanTrust, so an Unknown or Changed key makes the connect fail, and presented carries the
        // reason out.
        client.HostKeyReceived += (_, received) =>
        {
            var fingerprint = KnownHosts.FingerprintOf(received.HostKey);
            var verdict = tunnel.HostKeyFingerprint is { } pinned
                ? string.Equals(pinned, fingerprint, StringComparison.Ordinal)
                    ? HostKeyVerdict.Known : HostKeyVerdict.Changed
                : KnownHosts.Check(known, tunnel.Host, tunnel.Port,
                    KnownHosts.AlgorithmOf(received.HostKey), received.HostKey);
            presented = (verdict, fingerprint);
            received.CanTrust = verdict == HostKeyVerdict.Known;
        };

        try
        {
            using (var timed = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                // The caller's cancellation propagates unchanged. A cancellation caused only by
                // this timer becomes SshOperationTimeoutException and is reported as unreachable,
                // unless a host-key verdict was recorded first.
                timed.CancelAfter(_options.Timeout);
                try
                {
                    await client.ConnectAsync(timed.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                { throw new SshOperationTimeoutException($"The host {name} did not answer within {_options.Timeout}."); }
            }
        }
        catch (Exception failure)
        {
            // The client and key are released on every failure path, because only a successful
            // opening hands them to the connector. The caller's cancellation is rethrown after
            // that.
            client.Dispose();
            key?.Dispose();
            if (failure is OperationCanceledException) throw;

            NotOpened(_log, name, failure);
            // A recorded Unknown or Changed verdict takes precedence over the exception's type,
            // since a refused key does not surface as such. With no verdict or a Known one, an
            // SshAuthenticationException means bad credentials and anything else an unreachable
            // host.
            var refusal = presented switch
            {
                { Judged: HostKeyVerdict.Unknown, Fingerprint: var f } => ClusterErrors.SshHostUnknown(name, f),
                { Judged: HostKeyVerdict.Changed, Fingerprint: var f } => ClusterErrors.SshHostKeyChanged(name, f),
                _ => failure is SshAuthenticationException
                    ? ClusterErrors.SshAuthenticationFailed(failure.Message)
                    : ClusterErrors.SshUnreachable(failure.Message),
            };
            return TunnelOpening.Refused(refusal);
        }
        return TunnelOpening.Opened(new SshBrokerConnector(client, key, _log));
    }

    /// <summary>The host's keys, read afresh at each opening; a file
    /// that cannot be read holds no keys at all.</summary>
    private string[] ReadKnownHosts()
    {
        try
        {
            // A missing file yields no lines, so a host not pinned is judged Unknown rather than
            // failing. An I/O or permission error is logged and treated the same way.
            return File.Exists(_options.TheKnownHostsFile)
                ? File.ReadAllLines(_options.TheKnownHostsFile)
                : [];
        }
        catch (Exception failure) when (failure is IOException or UnauthorizedAccessException)
        {
            KnownHostsUnread(_log, _options.TheKnownHostsFile, failure);
            return [];
        }
    }

    [LoggerMessage(EventId = 1, Level = LogLevel.Information,
        Message = "The tunnel of SSH to {Host} was not opened.")]
    private static partial void NotOpened(ILogger log, string host, Exception failed);

    [LoggerMessage(EventId = 2, Level = LogLevel.Warning,
        Message = "The known_hosts at {Path} could not be read; every key is unknown.")]
    private static partial void KnownHostsUnread(ILogger log, string path, Exception failed);
}
