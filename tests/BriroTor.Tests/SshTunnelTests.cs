/*
 * Checks that saved connections reach the brokers through an SSH tunnel, signed in with a password
 * or a key, and that the server's host key is checked against a known_hosts file. The SSH server
 * and the brokers are class fixtures shared by both tests. xUnit builds the class anew for each
 * test, so each test gets its own InfrastructureHost, pointed at a known_hosts file in that host's
 * folder. Connections are saved and opened through the dispatcher, and an open answer either
 * reports the connection open or carries a refusal with its reason and host key. The second test
 * also calls the tunnel service and the cluster gateway directly, to show that TLS is refused
 * below the form as well.
 */
using BriroTor.Application.Clusters;
using BriroTor.Application.Connections;
using BriroTor.Application.Topics;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Connections;
using BriroTor.Infrastructure.Tunnels;
using Microsoft.Extensions.Options;

namespace BriroTor.Tests;

/// <summary>Connections through an SSH tunnel of Debian's openssh-server to the Kafka broker stand-in.</summary>
public sealed class SshTunnelTests : IClassFixture<OpenSshServer>, IClassFixture<StandInCluster>, IDisposable
{
    /// <summary>
    /// Shared with every test of the class through IClassFixture, so tests must not depend on what
    /// the other test left behind.
    /// </summary>
    private readonly OpenSshServer _ssh;
    private readonly StandInCluster _kafka;
    /// <summary>
    /// New for each test and released in Dispose.
    /// </summary>
    private readonly InfrastructureHost _app = new();
    /// <summary>
    /// The host key file this host's tunnels check against; each test writes it or leaves it as it
    /// finds it.
    /// </summary>
    private readonly string _knownHosts;

    public SshTunnelTests(OpenSshServer ssh, StandInCluster kafka)
    {
        (_ssh, _kafka) = (ssh, kafka);
        _knownHosts = Path.Combine(_app.Folder, "known_hosts");
        // Set on the options instance the host resolves, so this must run before any tunnel is
        // opened by the host.
        _app.Get<IOptions<SshTunnelOptions>>().Value.KnownHostsFile = _knownHosts;
    }

    public void Dispose() => _app.Dispose();

    /// <summary>
    /// Saves a plaintext connection to the fixture brokers behind a tunnel of the given sign-in
    /// kind and answers its id. The password is sent for key sign-in too. If the save is refused,
    /// Id is null and .Value throws.
    /// </summary>
    private async Task<Guid> SavedAsync(string name, ConnectionSshAuthentication authentication) =>
        (await _app.Dispatcher.SendAsync(new SaveNewConnection(name, _kafka.Servers("plaintext"), ConnectionProtocol.Plaintext, null, "", "")
        {
            Tunnel = Tunnel(authentication),
            SshPassword = _ssh.Password,
        })).Id!.Value;

    /// <summary>
    /// The tunnel as the form sends it, with the port as text; both the key file and the
    /// authentication kind are always filled, so only Authentication differs between the two
    /// sign-in kinds.
    /// </summary>
    private ConnectionSshTunnel Tunnel(ConnectionSshAuthentication authentication) => new()
    {
        Host = "127.0.0.1", Port = $"{_ssh.Port}", Username = OpenSshServer.User, Authentication = authentication, KeyFile = _ssh.KeyFile,
    };

    /// <summary>
    /// Answers either an open connection or a refusal with its reason.
    /// </summary>
    private Task<OpenConnectionAnswer> OpenedAsync(Guid id) => _app.Dispatcher.SendAsync(new OpenConnection(id));

    [Fact]
    public async Task A_tunnel_signed_in_with_a_password_or_a_key_carries_the_client_library_and_the_own_wire_code_to_the_brokers()
    {
        await File.WriteAllTextAsync(_knownHosts, $"[127.0.0.1]:{_ssh.Port} {_ssh.HostKey}\n");
        await _ssh.HashNamesAsync(_knownHosts);
        var byPassword = await SavedAsync("by password", ConnectionSshAuthentication.Password);
        var byKey = await SavedAsync("by key", ConnectionSshAuthentication.PrivateKey);

        // Both sign-in kinds must open before any broker work is tried through them.
        Assert.True((await OpenedAsync(byPassword)).IsOpen);
        Assert.True((await OpenedAsync(byKey)).IsOpen);
        // Created on the password connection and then listed through the key connection, so both
        // tunnels are shown to reach the same brokers; a replication of 3 needs all three brokers.
        var created = await _app.Dispatcher.SendAsync(new CreateTopic(byPassword, "tunnelled", 3, 3));
        var topics = await _app.Dispatcher.QueryAsync(new ListTopics(byKey));
        var described = await _app.Dispatcher.QueryAsync(new DescribeCluster(byKey));

        Assert.Equal("tunnelled", created.Created);
        Assert.Contains("tunnelled", topics.Topics.Select(topic => topic.Name));
        // The brokers answer at the proxy's listeners, and the own wire code measured each one there.
        Assert.All(described.Cluster!.Brokers, broker => Assert.DoesNotContain($"127.0.0.1:{broker.Port}", _kafka.Servers("plaintext").Split(',')));
        // The fixture starts three plaintext brokers, so every one of them must carry a disk
        // total.
        Assert.Equal(3, described.Cluster.Brokers.Count(broker => broker.DiskTotal is not null));
    }

    [Fact]
    public async Task A_tunnel_refuses_an_unknown_host_key_until_trusted_a_changed_one_and_TLS()
    {
        // No host key has been trusted for this connection yet, so its first open is expected to
        // be refused as unknown.
        var id = await SavedAsync("unknown", ConnectionSshAuthentication.Password);
        var unknown = await OpenedAsync(id);
        // The fingerprint is taken from the refusal and sent back, and the same connection then
        // opens.
        await _app.Dispatcher.SendAsync(new TrustHostKey(id, unknown.Refusal!.HostKey!.Fingerprint));
        var trusted = await OpenedAsync(id);
        // Same host and port with a different key, so a newly saved connection sees a changed key
        // rather than an unknown one.
        await File.WriteAllTextAsync(_knownHosts, $"[127.0.0.1]:{_ssh.Port} {_ssh.OtherKey}\n");
        var changed = await OpenedAsync(await SavedAsync("changed", ConnectionSshAuthentication.Password));

        // Reason and fingerprint are compared as one tuple, so a wrong value in either fails the
        // assertion.
        Assert.Equal((ClusterRefusalReason.SshHostUnknown, _ssh.Fingerprint), (unknown.Refusal.Reason, unknown.Refusal.HostKey.Fingerprint));
        Assert.True(trusted.IsOpen);
        Assert.Equal(ClusterRefusalReason.SshHostKeyChanged, changed.Refusal!.Reason);

        // The form refuses TLS with a tunnel; the gateway refuses it too when handed a route.
        var tested = await _app.Dispatcher.SendAsync(new TestConnection(_kafka.Servers("sasl_ssl"), ConnectionProtocol.Ssl, null, "", "")
        {
            Tunnel = Tunnel(ConnectionSshAuthentication.Password) with { HostKeyFingerprint = _ssh.Fingerprint },
            SshPassword = _ssh.Password,
        });
        // Builds the domain tunnel directly with the plaintext protocol, so it is valid and can
        // reach the gateway. The fingerprint is given, so no host key question is asked. The error
        // output is discarded.
        SshTunnel.TryCreate(new SshTunnelChoice
        {
            Host = "127.0.0.1", Port = $"{_ssh.Port}", Username = OpenSshServer.User, Authentication = SshAuthentication.Password,
            PasswordGiven = true, HostKeyFingerprint = _ssh.Fingerprint,
        }, SecurityProtocol.Plaintext, out var tunnel, out _);
        // Opens the tunnel itself with the password; its Tunnel is used below as the route's
        // connector.
        var opening = await _app.Get<ISshTunnels>().OpenAsync(tunnel!, new SshCredentials { Password = _ssh.Password }, default);
        // TLS with no further settings; only the protocol matters for the refusal.
        ConnectionSecurity.TryCreate(SecurityProtocol.Ssl, null, null, false, out var tls, out _);
        BootstrapServers.TryParse(_kafka.Servers("sasl_ssl"), out var servers, out _);
        // The route goes through the open tunnel, so the gateway is handed TLS together with a
        // tunnel and must answer an error rather than reach the brokers.
        var reach = await _app.Get<IKafkaClusterGateway>().TestAsync(
            new ClusterAccess { Servers = servers!, Security = tls!, Route = new BrokerRoute { Connector = opening.Tunnel! } }, default);

        // The form refusal is reported on a field, not as a failed connection.
        Assert.Contains(tested.Fields, field => field.Reason == ConnectionRefusalReason.TunnelNeedsPlaintext);
        Assert.Equal(ClusterErrors.TunnelNeedsPlaintextCode, reach.Result.Error!.Code);
    }
}
