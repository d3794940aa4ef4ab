using BriroTor.Application.Clusters;
using BriroTor.Application.Connections;
using BriroTor.Application.Messages;
using BriroTor.Application.Topics;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Connections;

namespace BriroTor.Tests;

public sealed class KafkaConnectionTests(StandInCluster kafka) : IClassFixture<StandInCluster>
{
    [Fact]
    public async Task Plaintext_scram_over_tls_and_oauth_connections_test_and_open_and_a_wrong_password_is_refused()
    {
        // Trusts the fixture's CA and presents no client certificate; the saved SCRAM connection
        // below reuses these settings.
        var tls = new ConnectionTls { CaFile = kafka.CaFile, Identity = ConnectionIdentity.None, ClientCertificate = "", ClientKey = "", Keystore = "" };
        var scram = new TestConnection(kafka.Servers("sasl_ssl"), ConnectionProtocol.SaslSsl, ConnectionMechanism.ScramSha512, StandInCluster.User, StandInCluster.Password) { Tls = tls };
        var oauth = new TestConnection(kafka.Servers("sasl_plaintext"), ConnectionProtocol.SaslPlaintext, ConnectionMechanism.OAuthBearer, "", "")
        {
            OAuth = new ConnectionOAuth { TokenEndpoint = kafka.TokenEndpoint, ClientId = StandInCluster.OAuthClient },
            ClientSecret = StandInCluster.OAuthSecret,
        };

        // The plaintext connection has no mechanism and no credentials, yet must reach the same
        // cluster as the other two.
        foreach (var test in new[] { new TestConnection(kafka.Servers("plaintext"), ConnectionProtocol.Plaintext, null, "", ""), scram, oauth })
        {
            var reached = await kafka.Dispatcher.SendAsync(test);
            // Ids are sorted so the check doesn't depend on the order the brokers come back in; a
            // missing cluster yields null and fails.
            Assert.Equal([1, 2, 3], reached.Cluster?.Brokers.Select(broker => broker.Id).Order());
            Assert.Equal(2, reached.Cluster?.ControllerId);
        }
        // The record copy changes only the password, so the refusal can come only from the
        // credentials.
        var wrong = await kafka.Dispatcher.SendAsync(scram with { Password = "wrong" });
        Assert.Equal(ClusterRefusalReason.CredentialsRefused, wrong.Refusal?.Reason);

        var scramId = await kafka.SaveAsync(new SaveNewConnection("scram", scram.Servers, scram.Protocol, scram.Mechanism, scram.Username, scram.Password) { Tls = tls });
        var oauthId = await kafka.SaveAsync(new SaveNewConnection("oauth", oauth.Servers, oauth.Protocol, oauth.Mechanism, "", "") { OAuth = oauth.OAuth, ClientSecret = StandInCluster.OAuthSecret });
        foreach (var id in new[] { scramId, oauthId })
        {
            Assert.True((await kafka.Dispatcher.SendAsync(new OpenConnection(id))).IsOpen);
            // The log-dir sizes come over the app's own wire code, signed in the same way.
            Assert.All((await kafka.Dispatcher.QueryAsync(new DescribeCluster(id))).Cluster!.Brokers, broker => Assert.NotNull(broker.Size));
        }
    }

    [Fact]
    public async Task The_cluster_is_described_with_each_brokers_log_dir_size()
    {
        // Replication factor 3 puts a replica on each of the three brokers, so every broker's log
        // dir holds data once the message is written.
        await kafka.Dispatcher.SendAsync(new CreateTopic(kafka.Connection, "sized", 1, 3));
        await kafka.Dispatcher.SendAsync(new ProduceMessage(kafka.Connection, "sized", 1, 0, "key", "value"));

        var described = await kafka.Dispatcher.QueryAsync(new DescribeCluster(kafka.Connection));

        Assert.Null(described.Refusal);
        Assert.All(described.Cluster!.Brokers, broker =>
        {
            Assert.Equal("127.0.0.1", broker.Host);
            Assert.True(broker.Size > 0);
            Assert.True(broker.DiskTotal > 0);
        });
    }
}
