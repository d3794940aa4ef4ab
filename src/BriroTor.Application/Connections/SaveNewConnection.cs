using Jalronor.Sdk.Application.Commands;
using BriroTor.Contracts.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// Saves a brand-new connection: validates its fields, writes any passwords
/// and secrets to secret storage, then hands the entity to the repository.
/// </summary>
public sealed record SaveNewConnection(
    string Name, string Servers,
    ConnectionProtocol Protocol, ConnectionMechanism? Mechanism,
    string Username, string Password)
    : ICommand<NewConnectionAnswer>
{
    /// <summary>Null where inapplicable.</summary>
    public ConnectionTls? Tls { get; init; }

    /// <summary>
    /// Written to secret storage only when the validated TLS identity has a password; otherwise it
    /// is never stored.
    /// </summary>
    public string KeyPassword { get; init; } = "";

    public ConnectionOAuth? OAuth { get; init; }

    /// <summary>
    /// Written to secret storage whenever the validated security carries OAuth settings, even if
    /// this is left empty.
    /// </summary>
    public string ClientSecret { get; init; } = "";

    public ConnectionAwsIam? AwsIam { get; init; }

    public ConnectionKerberos? Kerberos { get; init; }

    public ConnectionSshTunnel? Tunnel { get; init; }

    /// <summary>
    /// Each SSH secret is stored only when the validated tunnel needs it: a password login, or a
    /// key with a passphrase.
    /// </summary>
    public string SshPassword { get; init; } = "";

    public string SshKeyPassphrase { get; init; } = "";

    /// <summary>Leaves every password and secret out.</summary>
    public override string ToString() =>
        $"{nameof(SaveNewConnection)} {{ {nameof(Name)} = {Name}, " +
        $"{nameof(Servers)} = {Servers}, {nameof(Protocol)} = {Protocol}, " +
        $"{nameof(Mechanism)} = {Mechanism}, {nameof(Username)} = {Username}, " +
        $"{nameof(Tls)} = {Tls}, {nameof(OAuth)} = {OAuth}, " +
        $"{nameof(AwsIam)} = {AwsIam}, {nameof(Kerberos)} = {Kerberos}, " +
        $"{nameof(Tunnel)} = {Tunnel} }}";
}
