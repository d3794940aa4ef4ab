using Jalronor.Sdk.Application.Commands;
using BriroTor.Contracts.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// A request to save a connection: its settings, and — optionally — the
/// password the broker takes. Set <see cref="Id"/> to keep a saved
/// connection — its order, its other secrets and any <c>Missing</c> secrets
/// it has left — and leave it unset to save a connection not saved yet.
/// </summary>
public sealed record EditConnection(
    Guid Id,
    string Name,
    string Servers,
    ConnectionProtocol Protocol,
    ConnectionMechanism? Mechanism,
    string? Username,
    string? Password)
    : ICommand<EditConnectionAnswer>
{
    /// <summary>The client certificate and CA bundle.</summary>
    public ConnectionTls? Tls { get; init; }

    /// <summary>The client key's password — a secret.</summary>
    public string? KeyPassword { get; init; }

    /// <summary>The OAuth provider settings.</summary>
    public ConnectionOAuth? OAuth { get; init; }

    /// <summary>The OAuth client secret — a secret.</summary>
    public string? ClientSecret { get; init; }

    /// <summary>The signing region and the optional role assumed.</summary>
    public ConnectionAwsIam? AwsIam { get; init; }

    /// <summary>The principal, renewal and client jaas configuration.</summary>
    public ConnectionKerberos? Kerberos { get; init; }

    /// <summary>The SSH tunnel's bastion, credential and target.</summary>
    public ConnectionSshTunnel? Tunnel { get; init; }

    /// <summary>The SSH login's secret.</summary>
    public string? SshPassword { get; init; }

    /// <summary>The private key's passphrase.</summary>
    public string? SshKeyPassphrase { get; init; }

    // Leaves the secrets out of the text.
    public override string ToString() =>
        $"{nameof(EditConnection)} {{ {nameof(Id)} = {Id}, {nameof(Name)} = {Name}, {nameof(Servers)} = {Servers}, {nameof(Protocol)} = {Protocol}, {nameof(Mechanism)} = {Mechanism}, {nameof(Username)} = {Username}, {nameof(Tls)} = {Tls}, {nameof(OAuth)} = {OAuth}, {nameof(AwsIam)} = {AwsIam}, {nameof(Kerberos)} = {Kerberos}, {nameof(Tunnel)} = {Tunnel} }}";
}
