/*
 * Tests whether a Kafka cluster can be reached with the given connection settings. The handler
 * first checks the servers, the security settings and the SSH tunnel settings, and gathers every
 * error into one list so that all problems come back together in one invalid answer. If the
 * settings pass but Kerberos is needed and the feature is off, it refuses. Otherwise it builds the
 * cluster access and SSH credentials with only the secrets the settings use, and runs the test
 * through TunnelledReach. A reached cluster yields its overview, and a failed reach yields a
 * refusal built from the result's error.
 */
namespace BriroTor.Application.Clusters;

using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using BriroTor.Application.Connections;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

public sealed record TestConnection(
    string Servers,
    ConnectionProtocol Protocol,
    ConnectionMechanism? Mechanism,
    string Username,
    string Password) : ICommand<TestConnectionAnswer>
{
    public ConnectionTls? Tls { get; init; }

    public string? KeyPassword { get; init; }

    public ConnectionOAuth? OAuth { get; init; }

    public string? ClientSecret { get; init; }

    public ConnectionAwsIam? AwsIam { get; init; }

    public ConnectionKerberos? Kerberos { get; init; }

    public ConnectionSshTunnel? Tunnel { get; init; }

    public string? SshPassword { get; init; }

    public string? SshKeyPassphrase { get; init; }

    /// <summary>
    /// Prints the settings but leaves out Password, KeyPassword, ClientSecret and both SSH secrets,
    /// so none of them appears in text output.
    /// </summary>
    public override string ToString()
    {
        return $"TestConnection {{ Servers = {Servers}, Protocol = {Protocol}, Mechanism = {Mechanism}, Username = {Username}, Tls = {Tls}, OAuth = {OAuth}, AwsIam = {AwsIam}, Kerberos = {Kerberos}, Tunnel = {Tunnel} }}";
    }
}

internal sealed class TestConnectionHandler : ICommandHandler<TestConnection, TestConnectionAnswer>
{
    private readonly IKafkaClusterGateway _clusters;
    private readonly IKafkaFeatures _features;
    private readonly ISshTunnels _tunnels;

    public TestConnectionHandler(IKafkaClusterGateway clusters, IKafkaFeatures features, ISshTunnels tunnels)
    {
        ArgumentNullException.ThrowIfNull(tunnels);
        ArgumentNullException.ThrowIfNull(clusters);
        ArgumentNullException.ThrowIfNull(features);
        _clusters = clusters;
        _features = features;
        _tunnels = tunnels;
    }

    public async Task<TestConnectionAnswer> HandleAsync(TestConnection command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        // Every check below adds to this list, so one invalid answer can report all problems
        // instead of stopping at the first.
        var errors = new List<Error>();

        if (!BootstrapServers.TryParse(command.Servers, out var servers, out var serversError))
        {
            errors.Add(serversError!);
        }

        if (!ConnectionSecurity.TryCreate(
                ConnectionTranslation.Protocol(command.Protocol),
                ConnectionTranslation.Mechanism(command.Mechanism),
                command.Username,
                !string.IsNullOrEmpty(command.Password),
                ConnectionTranslation.Choice(command.Tls, command.KeyPassword),
                ConnectionTranslation.OAuthChoice(command.OAuth, command.ClientSecret),
                ConnectionTranslation.AwsIamChoice(command.AwsIam),
                ConnectionTranslation.KerberosChoice(command.Kerberos),
                out var security,
                out var securityErrors))
        {
            errors.AddRange(securityErrors!);
        }

        // ReadTunnel receives the same error list, so its problems join those already found before
        // the check below.
        var tunnel = ConnectionFields.ReadTunnel(
            command.Protocol, command.Tunnel, command.SshPassword, command.SshKeyPassphrase, errors);

        if (servers is null || security is null || errors.Count > 0)
        {
            IReadOnlyList<ConnectionRefusal> refusalList = [.. errors.Select(ConnectionTranslation.Refusal)];
            return TestConnectionAnswer.Invalid(refusalList);
        }

        // Kerberos settings that pass validation are still refused when the Kerberos feature is
        // off.
        if (security.Kerberos is not null && !_features.Kerberos)
        {
            return TestConnectionAnswer.Refused(
                ClusterTranslation.Refusal(BriroTor.Domain.Clusters.ClusterErrors.KerberosUnavailable()));
        }

        // Secrets are passed on only when the validated security uses them: if UsesPassword is
        // false, a supplied Password still becomes null.
        var access = new ClusterAccess
        {
            Servers = servers,
            Security = security,
            Password = security.UsesPassword ? command.Password : null,
            KeyPassword = security.Tls?.Identity.HasPassword == true ? command.KeyPassword : null,
            ClientSecret = security.OAuth is not null ? command.ClientSecret : null,
        };

        var sshCredentials = new SshCredentials
        {
            Password = tunnel?.UsesPassword == true ? command.SshPassword : null,
            KeyPassphrase = tunnel?.KeyHasPassphrase == true ? command.SshKeyPassphrase : null,
        };

        // ReachAsync gets the tunnel settings, which may be null, along with the credentials and
        // the access, and runs _clusters.TestAsync as the probe.
        var reaching = await TunnelledReach.ReachAsync(
            _tunnels, tunnel, sshCredentials, access, _clusters.TestAsync, cancellationToken).ConfigureAwait(false);

        BriroTor.Domain.Clusters.ClusterOverview? overview;
        if (reaching is not null && (overview = reaching.Overview) is not null)
        {
            return TestConnectionAnswer.Reached(ClusterTranslation.Viewed(overview));
        }

        // No overview means the reach failed, so the error in its Result becomes the refusal.
        var cause = reaching!.Result.Error!;
        return TestConnectionAnswer.Refused(ClusterTranslation.Refusal(cause));
    }
}
