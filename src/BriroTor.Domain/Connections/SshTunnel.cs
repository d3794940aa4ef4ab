using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Connections;

/// <summary>
/// The SSH tunnel as assembled from its form fields, and the checks that let only a
/// coherent one be built.
/// </summary>
/// <remarks>
/// <see cref="TryCreate"/> is the way it is built from the form: no key where there is
/// no key file, no password where there is none given, no port outside what a port can be.
/// </remarks>
public sealed record SshTunnel
{
    /// <summary>The port SSH is normally listening on.</summary>
    public const int DefaultPort = 22;

    /// <summary>The host the tunnel is opened to, and the one the broker is reached through.</summary>
    public required string Host { get; init; }

    /// <summary>The port SSH is listening on.</summary>
    public required int Port { get; init; }

    /// <summary>The account the tunnel is opened as.</summary>
    public required string Username { get; init; }

    /// <summary>Which kind of authentication opens it.</summary>
    public required SshAuthentication Authentication { get; init; }

    /// <summary>The private key file, or none under <see cref="SshAuthentication.Password"/>.</summary>
    public string? KeyFile { get; init; }

    /// <summary>
    /// Whether the key is encrypted. <see langword="false"/> where
    /// <see cref="KeyFile"/> is none.
    /// </summary>
    public bool KeyHasPassphrase { get; init; }

    /// <summary>The host key the endpoint is checked against, or none.</summary>
    public string? HostKeyFingerprint { get; init; }

    /// <summary>
    /// Whether the tunnel is opened with a password, so there is a password to find.
    /// </summary>
    public bool UsesPassword => Authentication == SshAuthentication.Password;

    /// <summary>
    /// Assembles a tunnel from its chosen fields, naming what is wrong with them rather
    /// than collapsing it into one decision.
    /// </summary>
    /// <param name="chosen">The fields as keyed, existence held apart from content.</param>
    /// <param name="protocol">
    /// The connection's own security protocol, which decides whether a tunnel may be used
    /// at all.
    /// </param>
    /// <param name="tunnel">
    /// When this returns <see langword="true"/>, the tunnel the fields describe; when it
    /// returns <see langword="false"/>, <see langword="null"/>.
    /// </param>
    /// <param name="errors">
    /// Every problem with the fields. Empty exactly when <paramref name="tunnel"/> is not
    /// <see langword="null"/>.
    /// </param>
    /// <returns><see langword="true"/> when <paramref name="tunnel"/> was built.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="chosen"/> is <see langword="null"/>.</exception>
    public static bool TryCreate(
        SshTunnelChoice chosen,
        SecurityProtocol protocol,
        [NotNullWhen(true)] out SshTunnel? tunnel,
        out IReadOnlyList<Error> errors)
    {
        ArgumentNullException.ThrowIfNull(chosen);

        // An authentication outside the two known values is a caller's fault rather than a form
        // mistake, so it throws instead of being reported among the errors.
        _ = chosen.Authentication is SshAuthentication.Password or SshAuthentication.PrivateKey
            ? true
            : throw new ArgumentOutOfRangeException(
                nameof(chosen),
                chosen.Authentication,
                "The authentication is not one Garvotec knows.");

        // Every check below runs, so the form can show all of its problems at once rather than
        // only the first.
        var problems = new List<Error>();

        var hostText = chosen.Host?.Trim() ?? string.Empty;
        if (hostText.Length == 0)
        {
            problems.Add(ConnectionErrors.SshHostRequired());
        }

        var portText = chosen.Port?.Trim();
        // A blank port falls back to 22. NumberStyles.None refuses signs, inner spaces and
        // separators, so "+22" or "2,2" is an error. A failed parse leaves the port at 0, but the
        // error it adds means no tunnel is built with it.
        var port = DefaultPort;
        if (!string.IsNullOrEmpty(portText)
            && (!int.TryParse(portText, NumberStyles.None, CultureInfo.InvariantCulture, out port)
                || port is < 1 or > 65535))
        {
            problems.Add(ConnectionErrors.SshPortOutOfRange());
        }

        var username = chosen.Username?.Trim() ?? string.Empty;
        if (username.Length == 0)
        {
            problems.Add(ConnectionErrors.SshUsernameRequired());
        }

        var keyFileText = chosen.KeyFile?.Trim() ?? string.Empty;
        // Only the field the chosen authentication needs is required. The other one is never
        // checked.
        if (chosen.Authentication == SshAuthentication.Password && !chosen.PasswordGiven)
        {
            problems.Add(ConnectionErrors.SshPasswordRequired());
        }
        else if (chosen.Authentication == SshAuthentication.PrivateKey && keyFileText.Length == 0)
        {
            problems.Add(ConnectionErrors.SshKeyRequired());
        }

        // A tunnel is refused whenever the connection's protocol is TLS, whatever the other fields
        // say.
        if (ConnectionSecurity.IsTls(protocol))
        {
            problems.Add(ConnectionErrors.TunnelNeedsPlaintext());
        }

        var fingerprintText = chosen.HostKeyFingerprint?.Trim();
        var usesKeyFile = chosen.Authentication == SshAuthentication.PrivateKey;

        // The key file and its passphrase are kept only under private-key authentication. A blank
        // fingerprint is stored as null.
        tunnel = problems.Count == 0
            ? new SshTunnel
            {
                Host = hostText,
                Port = port,
                Username = username,
                Authentication = chosen.Authentication,
                KeyFile = usesKeyFile ? keyFileText : null,
                KeyHasPassphrase = usesKeyFile && chosen.PassphraseGiven,
                HostKeyFingerprint = string.IsNullOrEmpty(fingerprintText) ? null : fingerprintText,
            }
            : null;

        // The errors are empty exactly when a tunnel was built.
        errors = problems;
        return tunnel is not null;
    }
}
