using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Jalronor.Sdk.Domain;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Clusters;
using Microsoft.Extensions.Logging;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace BriroTor.Infrastructure.Tunnels;

/// <summary>
/// Stands for a broker as if it were reached directly: each connection is a
/// port forwarded on the host of SSH. Opening is not in the interface; it
/// is done by <see cref="SshTunnels"/>, which had to authenticate first.
/// </summary>
internal sealed partial class SshBrokerConnector : ISshTunnel
{
    private const string LocalHost = "127.0.0.1";

    private readonly SshClient _client;
    private readonly IDisposable? _key;
    private readonly ILogger _log;

    // What a forwarding refusal means is known only once a connection
    // fails, but the session has to wait it out at its end.
    private readonly Lock _turn = new();
    /// <summary>
    /// At most one forwarding exists for each broker host and port; later connections to the same
    /// broker share its local port.
    /// </summary>
    private readonly Dictionary<(string Host, int Port), ForwardedPortLocal> _ports = new();
    private Error? _failure;
    private bool _disposed;

    public SshBrokerConnector(SshClient client, IDisposable? key, ILogger log)
        => (_client, _key, _log) = (client, key, log);

    /// <inheritdoc />
    public Error? Failure
    {
        get { lock (_turn) return _failure; }
    }

    /// <summary>The local ports the forwardings bound.</summary>
    internal IReadOnlyList<int> Ports
    {
        get { lock (_turn) return [.. _ports.Values.Select(port => (int)port.BoundPort)]; }
    }

    /// <inheritdoc />
    public async Task<Stream> ConnectAsync(string host, int port, CancellationToken cancellationToken)
    {
        // Keyed by name: where the tunnel was told the broker is is, for the
        // host of SSH, the same name it is looked up under on that side.
        var localPort = Forward(host, port);

        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream,
            ProtocolType.Tcp) { NoDelay = true };
        try
        {
            // The bound port is never 0 here, because Start has already chosen one when the
            // forwarding was created.
            await socket.ConnectAsync(new IPEndPoint(IPAddress.Loopback, (int)localPort),
                cancellationToken).ConfigureAwait(false);
        }
        catch (SocketException failed)
        {
            socket.Dispose();
            throw new IOException($"The port forwarded to {host}:{port} was not reached.", failed);
        }
        catch
        {
            socket.Dispose();
            throw;
        }
        // The stream owns the socket, so disposing the stream closes it; the callback reports a
        // refusal.
        return new ForwardedStream(new NetworkStream(socket, ownsSocket: true),
            () => Refused(host, port));
    }

    /// <summary>The local port SSH bound to carry the named broker: a new
    /// one through <c>direct-tcpip</c> if the host has none yet.</summary>
    private uint Forward(string host, int port)
    {
        lock (_turn)
        {
            // Checked inside the lock, so no forwarding is added after Dispose has taken its
            // snapshot of the ports.
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (_ports.TryGetValue((host, port), out var existing))
                return existing.BoundPort;
            if (!_client.IsConnected)
                throw new IOException("The session of SSH is closed.");

            // Port 0 lets the system pick a free local port, which BoundPort reports once Start
            // has run.
            var forwarded = new ForwardedPortLocal(LocalHost, 0, host, (uint)port);
            // The handler captures these copies to log the broker this forwarding belongs to.
            var (forwardedHost, forwardedPort) = (host, port);
            forwarded.Exception += (_, failed) =>
                Forwarding(forwardedHost, forwardedPort, failed.Exception);

            try
            {
                _client.AddForwardedPort(forwarded);
                forwarded.Start();
            }
            catch (Exception exception) when (exception is SshException
                or SocketException or InvalidOperationException)
            {
                // The failed forwarding is never stored, so the next connection to the same broker
                // tries again.
                forwarded.Dispose();
                throw new IOException($"No port could be forwarded to {host}:{port}.", exception);
            }
            _ports[(host, port)] = forwarded;
            return forwarded.BoundPort;
        }
    }

    /// <summary>SSH closes an unestablished <c>direct-tcpip</c> channel without saying why.</summary>
    private void Refused(string host, int port)
    {
        lock (_turn)
        {
            if (_disposed) return;
            // Only the first refusal is kept; later ones are logged but do not replace it.
            _failure ??= ClusterErrors.SshForwardingDenied($"{host}:{port}");
        }
        ForwardingRefused(_log, host, port);
    }

    /// <summary>SSH closes, without a report, a forwarded connection it cannot sustain.</summary>
    private void Forwarding(string host, int port, Exception failed)
        => ForwardingFailed(_log, host, port, failed);

    /// <summary>
    /// Tears down every forwarding and closes the session and transport.
    /// Every step of closing is guarded in its own right, including the
    /// stops: a port whose event fired as it stopped re-enters its stop,
    /// and a second exception here would leak the client and the key.
    /// </summary>
    public void Dispose()
    {
        ForwardedPortLocal[] ports;
        lock (_turn)
        {
            if (_disposed) return;
            _disposed = true;
            // The ports are copied and Stop runs outside the lock, because an event raised while
            // stopping calls back in and takes the lock.
            ports = _ports.Values.ToArray();
            _ports.Clear();
        }

        foreach (var port in ports)
        {
            try { port.Stop(); }
            catch (Exception failed) when (failed is SshException or SocketException
                or ObjectDisposedException)
            { ForwardingFailed(_log, port.Host, (int)port.Port, failed); }
            // Disposed even when Stop failed, so each port is released once.
            port.Dispose();
        }
        try
        {
            if (_client.IsConnected) _client.Disconnect();
        }
        catch (Exception failed) when (failed is SshException or SocketException
            or ObjectDisposedException)
        { NotDisconnected(_log, failed); }
        _client.Dispose();
        _key?.Dispose();
    }

    /// <summary>
    /// Dispose blocks on the network, so it runs on the thread pool and the caller is not held up.
    /// </summary>
    public async ValueTask DisposeAsync() => await Task.Run(Dispose).ConfigureAwait(false);

    [LoggerMessage(EventId = 1, Level = LogLevel.Warning,
        Message = "A connection forwarded to {Host}:{Port} through the tunnel of SSH failed.")]
    private static partial void ForwardingFailed(ILogger log, string host, int port, Exception failed);

    [LoggerMessage(EventId = 3, Level = LogLevel.Warning,
        Message = "The host of SSH closed the connection forwarded to {Host}:{Port} before the broker answered.")]
    private static partial void ForwardingRefused(ILogger log, string host, int port);

    [LoggerMessage(EventId = 2, Level = LogLevel.Debug,
        Message = "The session of SSH did not end cleanly.")]
    private static partial void NotDisconnected(ILogger log, Exception failed);
}
