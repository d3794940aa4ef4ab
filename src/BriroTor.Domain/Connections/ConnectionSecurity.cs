using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace BriroTor.Domain.Connections;

using Jalronor.Sdk.Domain;

/// <summary>
/// How a connection proves who it is to the broker, and how the link it
/// opens is kept private: the protocol of the connection, the SASL
/// mechanism when that protocol uses one, the username, and the TLS trust
/// and client identity when that protocol uses TLS.
///
/// The password is absent on purpose: it is a secret, and nothing about a
/// connection kept here holds one. Only whether a password was given is
/// read, to refuse a connection that lacks one or has one it cannot use.
/// </summary>
public sealed partial record ConnectionSecurity
{
    public const int MaximumUsernameLength = 255;

    /// <summary>
    /// Private, so every instance comes out of TryCreate and has passed its checks.
    /// </summary>
    private ConnectionSecurity(
        SecurityProtocol protocol, SaslMechanism? mechanism, string? username,
        TlsSettings? tls, OAuthClient? oauth, AwsIamSettings? awsIam, KerberosSettings? kerberos)
    {
        Protocol = protocol;
        Mechanism = mechanism;
        Username = username;
        Tls = tls;
        OAuth = oauth;
        AwsIam = awsIam;
        Kerberos = kerberos;
    }

    public SecurityProtocol Protocol { get; }
    public SaslMechanism? Mechanism { get; }
    public string? Username { get; }
    public TlsSettings? Tls { get; }
    public OAuthClient? OAuth { get; }
    public AwsIamSettings? AwsIam { get; }
    public KerberosSettings? Kerberos { get; }

    /// <summary>True when the connection authenticates with SASL.</summary>
    public bool UsesSasl => IsSasl(Protocol);

    /// <summary>Whether this method needs the broker's password at all. GSSAPI goes by
    /// a key on disk, OAUTHBEARER by fetching its own token and AWS IAM by its own
    /// credentials, so none of them does.</summary>
    public bool UsesPassword => UsesSasl
        && Mechanism is not (SaslMechanism.OAuthBearer or SaslMechanism.Gssapi or SaslMechanism.AwsMskIam);

    /// <summary>Reads the security of a connection, refusing what the persisted
    /// form could not represent. A plaintext connection carries no username, no
    /// mechanism and no TLS settings; a SASL one must state a mechanism and a
    /// username, and may carry TLS; a TLS one carries trust and, when the
    /// broker asks for it, the client's own key.</summary>
    public static bool TryCreate(
        SecurityProtocol protocol, SaslMechanism? mechanism, string? username,
        bool passwordGiven, [NotNullWhen(true)] out ConnectionSecurity? security,
        out IReadOnlyList<Error> errors) =>
        TryCreate(protocol, mechanism, username, passwordGiven, null, out security, out errors);

    /// <summary>
    /// Each shorter overload passes null for the choices it lacks; the full overload reads null as
    /// an empty choice.
    /// </summary>
    public static bool TryCreate(
        SecurityProtocol protocol, SaslMechanism? mechanism, string? username,
        bool passwordGiven, TlsChoice? tls, [NotNullWhen(true)] out ConnectionSecurity? security,
        out IReadOnlyList<Error> errors) =>
        TryCreate(protocol, mechanism, username, passwordGiven, tls, null, out security, out errors);

    public static bool TryCreate(
        SecurityProtocol protocol, SaslMechanism? mechanism, string? username,
        bool passwordGiven, TlsChoice? tls, OAuthChoice? oauth,
        [NotNullWhen(true)] out ConnectionSecurity? security, out IReadOnlyList<Error> errors) =>
        TryCreate(protocol, mechanism, username, passwordGiven, tls, oauth, null, out security, out errors);

    public static bool TryCreate(
        SecurityProtocol protocol, SaslMechanism? mechanism, string? username,
        bool passwordGiven, TlsChoice? tls, OAuthChoice? oauth, AwsIamChoice? awsIam,
        [NotNullWhen(true)] out ConnectionSecurity? security, out IReadOnlyList<Error> errors) =>
        TryCreate(protocol, mechanism, username, passwordGiven, tls, oauth, awsIam, null, out security, out errors);

    public static bool TryCreate(
        SecurityProtocol protocol, SaslMechanism? mechanism, string? username,
        bool passwordGiven, TlsChoice? tls, OAuthChoice? oauth, AwsIamChoice? awsIam, KerberosChoice? kerberos,
        [NotNullWhen(true)] out ConnectionSecurity? security, out IReadOnlyList<Error> errors)
    {
        // An undefined protocol or identity kind throws rather than joining the errors, since no
        // branch below could read it.
        if (!Enum.IsDefined(protocol))
            throw new ArgumentOutOfRangeException(
                nameof(protocol), protocol, "The protocol is not one Garvotec knows.");

        // A missing TLS choice is read as a default one, so the checks below never see null.
        TlsChoice chosen = tls ?? new TlsChoice();

        if (!Enum.IsDefined(chosen.Identity))
            throw new ArgumentOutOfRangeException(
                nameof(tls), chosen.Identity, "The kind of identity is not one Garvotec knows.");

        List<Error> refused = new();

        SaslMechanism? readMechanism = null;
        string? readUsername = null;
        OAuthClient? readOAuth = null;
        AwsIamSettings? readAwsIam = null;
        KerberosSettings? readKerberos = null;

        // The mechanisms that take no password are tested first; the plain SASL branch takes every
        // other mechanism, including a missing or undefined one.
        if (IsSasl(protocol) && mechanism == SaslMechanism.Gssapi)
        {
            RefuseTheUserAndThePassword(username, passwordGiven, refused);
            readKerberos = ReadKerberos(kerberos ?? new KerberosChoice(), refused);
            readMechanism = mechanism;
        }
        else if (IsSasl(protocol) && mechanism == SaslMechanism.AwsMskIam)
        {
            // Only AWS IAM insists on SaslSsl; GSSAPI and OAUTHBEARER are also accepted over
            // SaslPlaintext.
            if (protocol != SecurityProtocol.SaslSsl)
                refused.Add(ConnectionErrors.MechanismNeedsSaslSsl());
            RefuseTheUserAndThePassword(username, passwordGiven, refused);
            readAwsIam = ReadAwsIam(awsIam ?? new AwsIamChoice(), refused);
            readMechanism = mechanism;
        }
        else if (IsSasl(protocol) && mechanism == SaslMechanism.OAuthBearer)
        {
            RefuseTheUserAndThePassword(username, passwordGiven, refused);
            readOAuth = ReadOAuth(oauth ?? new OAuthChoice(), refused);
            readMechanism = mechanism;
        }
        else if (IsSasl(protocol))
        {
            // Only this branch keeps a username. It is trimmed before the length check, so " bob "
            // is stored as "bob".
            readUsername = username?.Trim() ?? string.Empty;

            if (mechanism is null || !Enum.IsDefined(mechanism.Value))
                refused.Add(ConnectionErrors.MechanismRequired());

            if (readUsername.Length == 0)
                refused.Add(ConnectionErrors.UsernameRequired());
            else if (readUsername.Length > MaximumUsernameLength)
                refused.Add(ConnectionErrors.UsernameTooLong());

            if (!passwordGiven)
                refused.Add(ConnectionErrors.PasswordRequired());

            readMechanism = mechanism;
        }
        else
        {
            // For a protocol without SASL, a username given here is dropped without an error,
            // while a password is refused.
            if (passwordGiven)
                refused.Add(ConnectionErrors.PasswordNotAccepted());
        }

        // Outside Ssl and SaslSsl the TLS choice is dropped, except that a key password given with
        // it is still refused.
        TlsSettings? readTls = IsTls(protocol) ? ReadTls(chosen, refused) : null;

        if (!IsTls(protocol) && chosen.KeyPasswordGiven)
            refused.Add(ConnectionErrors.KeyPasswordNotAccepted());

        // Every check has run by now, so the caller gets all the errors at once; on success the
        // list is empty.
        security = refused.Count == 0
            ? new ConnectionSecurity(protocol, readMechanism, readUsername, readTls, readOAuth, readAwsIam, readKerberos)
            : null;
        errors = refused;
        return security is not null;
    }

    public static bool IsTls(SecurityProtocol protocol) =>
        protocol is SecurityProtocol.Ssl or SecurityProtocol.SaslSsl;

    public static bool IsSasl(SecurityProtocol protocol) =>
        protocol is SecurityProtocol.SaslPlaintext or SecurityProtocol.SaslSsl;

    private static void RefuseTheUserAndThePassword(string? username, bool passwordGiven, List<Error> refused)
    {
        // A username of only whitespace counts as none given.
        if (!string.IsNullOrWhiteSpace(username))
            refused.Add(ConnectionErrors.UsernameNotAccepted());

        if (passwordGiven)
            refused.Add(ConnectionErrors.PasswordNotAccepted());
    }

    private static KerberosSettings? ReadKerberos(KerberosChoice chosen, List<Error> refused)
    {
        string service = chosen.ServiceName?.Trim() ?? string.Empty;
        string principal = chosen.Principal?.Trim() ?? string.Empty;
        string keytab = chosen.Keytab?.Trim() ?? string.Empty;

        // A principal without a keytab is accepted.
        if (principal.Length == 0 && keytab.Length > 0)
        {
            // A keytab with no one named to hold it: nothing the broker could
            // ever match it to.
            refused.Add(ConnectionErrors.KeytabNeedsPrincipal());
            return null;
        }

        // Blank fields become null, except the service name, which falls back to "kafka".
        return new KerberosSettings
        {
            ServiceName = service.Length == 0 ? "kafka" : service,
            Principal = principal.Length == 0 ? null : principal,
            Keytab = keytab.Length == 0 ? null : keytab
        };
    }

    // A region name on AWS's own terms: lower case words joined by hyphens,
    // ending in a number. No list of them - AWS adds regions, and a list would
    // only ever be wrong twice a year.
    [System.Text.RegularExpressions.GeneratedRegex("^[a-z]{2}(-[a-z]+)+-[0-9]+$", System.Text.RegularExpressions.RegexOptions.CultureInvariant)]
    private static partial System.Text.RegularExpressions.Regex RegionCodePattern();

    private static AwsIamSettings? ReadAwsIam(AwsIamChoice chosen, List<Error> refused)
    {
        string region = chosen.Region?.Trim() ?? string.Empty;

        // Blank is reported on its own, so one region gives at most one error.
        if (region.Length == 0)
        {
            refused.Add(ConnectionErrors.RegionRequired());
            return null;
        }

        // Case counts: "us-east-1" and "us-gov-west-1" pass, while "US-EAST-1" and "eu-1" are
        // refused.
        if (!RegionCodePattern().IsMatch(region))
        {
            refused.Add(ConnectionErrors.RegionInvalid());
            return null;
        }

        string profile = chosen.Profile?.Trim() ?? string.Empty;

        return new AwsIamSettings
        {
            Region = region,
            Profile = profile.Length == 0 ? null : profile
        };
    }

    private static TlsSettings? ReadTls(TlsChoice chosen, List<Error> refused)
    {
        // Only errors added by this method decide whether TLS settings are returned.
        int before = refused.Count;

        string? readCaFile = null;
        // Unlike the other fields, a null CA file is accepted and kept null, while one given but
        // blank is refused.
        if (chosen.CaFile is not null)
        {
            readCaFile = chosen.CaFile.Trim();
            if (readCaFile.Length == 0)
                refused.Add(ConnectionErrors.CaFileRequired());
        }

        ClientIdentity? readIdentity = null;

        switch (chosen.Identity)
        {
            case ClientIdentityKind.None:
                // With no client identity there is no key for a password to open.
                if (chosen.KeyPasswordGiven)
                    refused.Add(ConnectionErrors.KeyPasswordNotAccepted());
                readIdentity = ClientIdentity.None;
                break;

            case ClientIdentityKind.Pem:
                string certificate = chosen.CertificateFile?.Trim() ?? string.Empty;
                string key = chosen.KeyFile?.Trim() ?? string.Empty;

                if (certificate.Length == 0)
                    refused.Add(ConnectionErrors.ClientCertificateRequired());
                if (key.Length == 0)
                    refused.Add(ConnectionErrors.ClientKeyRequired());

                // The identity is built even when a file is missing; the count check below throws
                // it away.
                readIdentity = new PemClientIdentity
                {
                    CertificateFile = certificate,
                    KeyFile = key,
                    KeyHasPassword = chosen.KeyPasswordGiven
                };
                break;

            case ClientIdentityKind.Pkcs12:
                string keystore = chosen.KeystoreFile?.Trim() ?? string.Empty;

                if (keystore.Length == 0)
                    refused.Add(ConnectionErrors.KeystoreRequired());

                readIdentity = new Pkcs12ClientIdentity
                {
                    KeystoreFile = keystore,
                    KeystoreHasPassword = chosen.KeyPasswordGiven
                };
                break;
        }

        if (refused.Count != before)
            return null;

        // Each case above sets readIdentity, and TryCreate has already thrown on an undefined
        // kind.
        return new TlsSettings { CaFile = readCaFile, Identity = readIdentity! };
    }

    // The token endpoint is the one part of the OAuth client worth refusing
    // badly: it receives the client secret.
    private static OAuthClient? ReadOAuth(OAuthChoice chosen, List<Error> refused)
    {
        int before = refused.Count;

        string written = chosen.TokenEndpoint?.Trim() ?? string.Empty;
        Uri? endpoint = null;

        // The endpoint stays null unless both checks pass, and any failure adds an error, so the
        // null-forgiving use below holds.
        if (written.Length == 0)
            refused.Add(ConnectionErrors.TokenEndpointRequired());
        else if (!Uri.TryCreate(written, UriKind.Absolute, out endpoint) || !IsTokenEndpoint(endpoint))
            refused.Add(ConnectionErrors.TokenEndpointInvalid());

        string clientId = chosen.ClientId?.Trim() ?? string.Empty;

        if (clientId.Length == 0)
            refused.Add(ConnectionErrors.ClientIdRequired());

        // Only whether a secret was given is known; the secret itself never reaches this type.
        if (!chosen.ClientSecretGiven)
            refused.Add(ConnectionErrors.ClientSecretRequired());

        // Extensions are checked even after earlier errors, so all of them are reported together.
        string? extensions = ReadExtensions(chosen.Extensions, out bool extensionsValid);

        if (!extensionsValid)
            refused.Add(ConnectionErrors.ExtensionsInvalid());

        // Scope has no rule; blank becomes null.
        string scope = chosen.Scope?.Trim() ?? string.Empty;

        if (refused.Count != before)
            return null;

        return new OAuthClient
        {
            TokenEndpoint = endpoint!,
            ClientId = clientId,
            Scope = scope.Length == 0 ? null : scope,
            Extensions = extensions
        };
    }

    // HTTPS, the host, and that is all: no rule on the path, since real issuers
    // answer at whatever path they choose. HTTP is allowed only to the loopback,
    // so a test broker can stand behind one on this machine and not on a network
    // the secret travels.
    private static bool IsTokenEndpoint(Uri endpoint) =>
        !string.IsNullOrEmpty(endpoint.Host)
        && (endpoint.Scheme == Uri.UriSchemeHttps
            || (endpoint.Scheme == Uri.UriSchemeHttp
                && (endpoint.IsLoopback || string.Equals(endpoint.Host, "localhost", StringComparison.OrdinalIgnoreCase))));

    // Each extension is a name of ASCII letters and a value, the pairs split by
    // commas, and no extension may be named "auth".
    private static string? ReadExtensions(string? written, out bool valid)
    {
        valid = true;

        if (string.IsNullOrWhiteSpace(written))
            return null;

        var read = new List<string>();

        // For example, "traceId=abc, env = prod" becomes "traceId=abc,env=prod". Only the first
        // '=' splits, so "a=b=c" keeps "b=c", and an empty value is allowed.
        foreach (string pair in written.Split(','))
        {
            // A pair with no '=', such as the empty one after a trailing comma, leaves the name
            // empty and fails.
            int separator = pair.IndexOf('=', StringComparison.Ordinal);
            string extensionName = separator < 0 ? string.Empty : pair[..separator].Trim();

            if (extensionName.Length == 0 || !extensionName.All(char.IsAsciiLetter) || extensionName == "auth")
            {
                valid = false;
                // The first bad pair ends the read, giving one error for the whole field.
                return null;
            }

            read.Add(extensionName + "=" + pair[(separator + 1)..].Trim());
        }

        return string.Join(',', read);
    }
}
