/*
 * Builds a tabbed Blazor dialog, written as a hand-coded render tree, in which a person enters a
 * new Kafka connection or edits a saved one: bootstrap servers, security protocol, SASL mechanism
 * and its credentials, TLS certificate files and an optional SSH tunnel. Each answer is held in
 * its own private field. The choose and forget methods clear answers a new choice no longer uses,
 * and the Chosen properties gather only the parts that still apply whenever a save, edit or test
 * command is built for the dispatcher. Refusals from the backend land in one dictionary that
 * drives every box's error text, the tab switch and the cursor move made after the next render. A
 * test stopped by an unknown SSH host key raises a trust question, and trusting the key runs the
 * test again with its fingerprint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Desktop;
using Jalronor.Sdk.Desktop.Files;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using BriroTor.Application.Clusters;
using BriroTor.Application.Connections;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Connections;
using BriroTor.Ui.Components.Connections;
using BriroTor.Ui.Components.Forms;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;
using BriroTor.Ui.Primitives.Inputs;

namespace BriroTor.Ui.Screens.Welcome;

/// <summary>
/// Lets you save one connection or change a saved one.
///
/// The form shows the fields the chosen protocol and mechanism need, and leaves checking the
/// answers to the backend instead of guessing its rules here.
/// </summary>
public sealed partial class ConnectionDialog : ComponentBase
{
    // Wider than a message box, because each label sits beside its field.
    private const int TheLeastWidth = 560;
    /// <summary>
    /// Passed together with TheLeastWidth as the dialog's MinimumHeight parameter; the two set the
    /// smallest size the dialog can take.
    /// </summary>
    private const int TheLeastHeight = 285;

    /// <summary>
    /// Prefilled into the servers box so a new connection starts pointed at a broker on this
    /// machine; Fill overwrites it with the saved value when editing.
    /// </summary>
    private const string TheLocalServers = "localhost:9092";

    // The Kerberos service a Kafka broker runs as unless an administrator named another.
    private const string TheKafkaService = "kafka";

    /// <summary>
    /// The three tab keys serve as the values of _tab, as the suffix of each panel's element id
    /// through IdOf, and as the results of TabOf, so renaming one changes all three at once.
    /// </summary>
    private const string GeneralTab = "general";
    private const string SecurityTab = "security";
    private const string SshTab = "ssh";

    // The choice of tunnel for no tunnel — an entry exists for it (it reads better than a
    // checkbox), but nothing is ever sent for it.
    private const string NoTunnel = "none";

    /// <summary>
    /// Compared against in ChooseTunnel: only this exact key turns the tunnel on, and any other
    /// key, including NoTunnel, turns it off.
    /// </summary>
    private const string SshTunnel = "ssh";

    // The port OpenSSH uses unless another is asked for, suggested rather than chosen for the
    // person.
    private const string TheSshPort = "22";

    // The drop-down value that brings on the file-picker field for the certificate authority.
    private const string SystemAuthority = "system";
    /// <summary>
    /// ChooseAuthority compares the chosen key with this one; any other key, SystemAuthority
    /// included, means the system store, and the chosen file path is then emptied.
    /// </summary>
    private const string FileAuthority = "file";

    // The scope attribute the dialog's isolated styles are matched by.
    private const string CssScope = "b-p1nqxbnfym";

    /// <summary>
    /// Read only by TabOf to place a field on a tab. Protocol is listed so that a refusal on it
    /// leads to the general tab even though it has no text box.
    /// </summary>
    private static readonly ConnectionField[] TheGeneralFields =
    [
        ConnectionField.Name,
        ConnectionField.Servers,
        ConnectionField.Protocol
    ];

    /// <summary>
    /// Read only by TabOf; a field found in neither this list nor TheGeneralFields belongs to the
    /// security tab, so a new security field needs no entry anywhere.
    /// </summary>
    private static readonly ConnectionField[] TheSshFields =
    [
        ConnectionField.SshHost,
        ConnectionField.SshPort,
        ConnectionField.SshUsername,
        ConnectionField.SshPassword,
        ConnectionField.SshKey,
        ConnectionField.SshKeyPassphrase
    ];

    /// <summary>
    /// The order of the segmented control's options. Each value also needs a case in NameOf, which
    /// throws ArgumentOutOfRangeException for any protocol it does not name.
    /// </summary>
    private static readonly ConnectionProtocol[] TheProtocols =
    [
        ConnectionProtocol.Plaintext,
        ConnectionProtocol.Ssl,
        ConnectionProtocol.SaslPlaintext,
        ConnectionProtocol.SaslSsl
    ];

    /// <summary>
    /// The order of the mechanism drop-down. Mechanisms keys each option by the enum's ToString, so
    /// ChooseMechanism can turn the chosen key back into the value with Enum.Parse.
    /// </summary>
    private static readonly ConnectionMechanism[] TheMechanisms =
    [
        ConnectionMechanism.Plain,
        ConnectionMechanism.ScramSha256,
        ConnectionMechanism.ScramSha512,
        ConnectionMechanism.OAuthBearer,
        ConnectionMechanism.AwsMskIam,
        ConnectionMechanism.Gssapi
    ];

    // The name each protocol and mechanism is shown by.
    internal static string NameOf(ConnectionProtocol protocol) => protocol switch
    {
        ConnectionProtocol.Plaintext => "PLAINTEXT",
        ConnectionProtocol.Ssl => "SSL",
        ConnectionProtocol.SaslPlaintext => "SASL_PLAINTEXT",
        ConnectionProtocol.SaslSsl => "SASL_SSL",
        _ => throw new ArgumentOutOfRangeException(nameof(protocol), protocol, "The protocol is not one Garvotec knows.")
    };

    /// <summary>
    /// Supplies the drop-down text for every entry of TheMechanisms; a mechanism added to that
    /// array without a case here makes building the option list throw ArgumentOutOfRangeException.
    /// </summary>
    internal static string NameOf(ConnectionMechanism mechanism) => mechanism switch
    {
        ConnectionMechanism.Plain => "PLAIN",
        ConnectionMechanism.ScramSha256 => "SCRAM-SHA-256",
        ConnectionMechanism.ScramSha512 => "SCRAM-SHA-512",
        ConnectionMechanism.OAuthBearer => "OAUTHBEARER",
        ConnectionMechanism.AwsMskIam => "AWS MSK IAM",
        ConnectionMechanism.Gssapi => "GSSAPI (Kerberos)",
        _ => throw new ArgumentOutOfRangeException(nameof(mechanism), mechanism, "The mechanism is not one Garvotec knows.")
    };

    /// <summary>
    /// The "N" format writes the Guid as 32 hex digits with no hyphens, so an id such as
    /// "connection-dialog-" plus those digits plus "-name" stays a single token.
    /// </summary>
    private readonly string _id = $"connection-dialog-{Guid.NewGuid():N}";

    // What the backend said is wrong with each field.
    private readonly Dictionary<ConnectionField, ConnectionRefusalReason> _refused = [];

    /// <summary>
    /// Answers are kept as plain strings exactly as typed; nothing in the dialog parses or checks
    /// them, and the backend decides whether they are acceptable.
    /// </summary>
    private string _name = string.Empty;
    private string _servers = TheLocalServers;
    /// <summary>
    /// Starts at the enum's default value for a new connection; Fill copies the saved protocol when
    /// editing, and Choose changes it from then on.
    /// </summary>
    private ConnectionProtocol _protocol;
    /// <summary>
    /// Only sent while UsesSasl is true; otherwise the command carries null, whatever value is held
    /// here.
    /// </summary>
    private ConnectionMechanism _mechanism;
    private string _username = string.Empty;
    private string _password = string.Empty;
    /// <summary>
    /// Holds one of the three tab keys; every panel is drawn on each render, and only the one whose
    /// key matches is left without the hidden attribute.
    /// </summary>
    private string _tab = GeneralTab;

    // Encryption. The certificate authority comes from the system store unless a file is chosen.
    private bool _caFromFile;
    /// <summary>
    /// Meaningful only while _caFromFile is true; ChosenTls sends null in its place otherwise, and
    /// ChooseAuthority empties it when the store is chosen.
    /// </summary>
    private string _caFile = string.Empty;

    /// <summary>
    /// Decides which boxes appear under the client certificate choice: PEM shows certificate, key
    /// and key password, PKCS#12 shows keystore and password, None shows neither.
    /// </summary>
    private ConnectionIdentity _identity;
    private string _certificate = string.Empty;
    private string _key = string.Empty;
    private string _keystore = string.Empty;
    /// <summary>
    /// Shared by the PEM key password box and the PKCS#12 keystore password box; only one of the
    /// two is drawn at a time, and ForgetIdentity empties it on any change of identity.
    /// </summary>
    private string _keyPassword = string.Empty;

    // OAUTHBEARER.
    private string _tokenEndpoint = string.Empty;
    /// <summary>
    /// The OAuth answers are drawn and sent only while UsesOAuth; scope and extensions are optional
    /// and go as null when blank.
    /// </summary>
    private string _clientId = string.Empty;
    private string _clientSecret = string.Empty;
    private string _scope = string.Empty;
    private string _extensions = string.Empty;

    // IAM.
    private string _region = string.Empty;
    /// <summary>
    /// Optional: ChosenAwsIam sends null for a blank or whitespace profile, while the region is
    /// always sent as typed.
    /// </summary>
    private string _profile = string.Empty;

    // Kerberos. The service name starts as the one Kafka brokers usually run as.
    private string _serviceName = TheKafkaService;
    /// <summary>
    /// Drawn and sent only while UsesPrincipal, which needs both the Kerberos mechanism and the
    /// KerberosByPrincipal feature.
    /// </summary>
    private string _principal = string.Empty;
    private string _keytab = string.Empty;

    // Broker behind an SSH tunnel.
    private bool _tunnelled;
    private string _sshHost = string.Empty;
    /// <summary>
    /// Kept as text, like every other box, and sent as null when left blank; the backend reports a
    /// port out of range as SshPortOutOfRange.
    /// </summary>
    private string _sshPort = TheSshPort;
    private string _sshUsername = string.Empty;
    /// <summary>
    /// Starts at the enum's default value; UsesSshKey is true only for PrivateKey, so every other
    /// value draws the password box.
    /// </summary>
    private ConnectionSshAuthentication _sshAuthentication;
    private string _sshPassword = string.Empty;
    private string _sshKey = string.Empty;
    /// <summary>
    /// A passphrase typed here goes through Retype, so it never carries a refusal of its own.
    /// </summary>
    private string _sshPassphrase = string.Empty;

    // The host key fingerprint the person chose to trust, and the key waiting for their answer.
    private string _hostKey;
    /// <summary>
    /// While non-null, a HostKeyQuestion is drawn beside the dialog; TrustAsync and KeepUntrusted
    /// both set it back to null.
    /// </summary>
    private HostKeyView _askedKey;

    // So Save and Test stay put until the answer comes back — a password check can take long
    // enough over a slow link to need saying that it is still working.
    private bool _saving;
    /// <summary>
    /// While true, the Test button is disabled and the footer shows a loader in place of any
    /// result.
    /// </summary>
    private bool _testing;
    /// <summary>
    /// The last test answer that carried no field refusals; its Cluster draws the success line, and
    /// its Refusal draws the error line. Every change of answer except the name clears it.
    /// </summary>
    private TestConnectionAnswer _tested;

    // The Kafka-side features this build supports; every one until the query answers.
    private KafkaFeaturesView _features = new() { Kerberos = true, KerberosByPrincipal = true };

    /// <summary>
    /// Each reference is captured when its box is drawn and stays null for a box never drawn;
    /// TextFields pairs them with their fields so a refusal or missing secret can move the cursor
    /// there.
    /// </summary>
    private TextField _nameField, _serversField;
    private TextField _usernameField, _passwordField;
    private TextField _caFileField, _certificateField, _keyField, _keystoreField, _keyPasswordField;
    private TextField _tokenEndpointField, _clientIdField, _clientSecretField, _scopeField, _extensionsField;
    private TextField _regionField, _keytabField;
    /// <summary>
    /// Boxes on hidden tabs are still drawn, only hidden, so their references are captured even
    /// while another tab is showing.
    /// </summary>
    private TextField _sshHostField, _sshPortField, _sshUsernameField, _sshPasswordField, _sshKeyField, _sshPassphraseField;

    // The box to take the cursor after the next render, cleared once it has.
    private TextField _toFocus;

    /// <summary>A connection to change, or <c>null</c> to save a new one.</summary>
    [Parameter] public ConnectionForEdit? Editing { get; set; }

    /// <summary>Asked with the identifier of what was just saved.</summary>
    [Parameter] public EventCallback<Guid> OnSaved { get; set; }

    /// <summary>Asked when the dialog is abandoned.</summary>
    [Parameter] public EventCallback OnCancel { get; set; }

    /// <summary>
    /// Carries the features query at start-up and the save, edit and test commands; the dialog
    /// never reaches the store or the broker in any other way.
    /// </summary>
    [Inject] private IDispatcher Dispatcher { get; set; } = null!;

    /// <summary>
    /// Opens the file picker behind every browse icon; a null answer means nothing was picked, and
    /// the box keeps its text.
    /// </summary>
    [Inject] private IFileDialogs Files { get; set; } = null!;

    [Inject] private IStringLocalizer<ConnectionDialog> Text { get; set; } = null!;

    /// <summary>
    /// Only compared with DesktopHostKind.Preview, which turns off the SSH tunnel choice and every
    /// browse icon.
    /// </summary>
    [Inject] private DesktopHostKind Host { get; set; }

    // Why a feature that needs this machine is off in the demo build; null in every other build.
    private string UnavailableInTheDemo => Host == DesktopHostKind.Preview
        ? Text["Connection_UnavailableInTheDemo"].Value
        : null;

    /// <summary>
    /// Chooses the heading from whether Editing is set; the localized string converts to the plain
    /// string the Dialog's Title parameter receives.
    /// </summary>
    private string Title => Editing is null
        ? Text["Connection_NewTitle"]
        : Text["Connection_EditTitle"];

    /// <summary>
    /// These flags are worked out afresh from _protocol and _mechanism on every read, so they never
    /// go out of step with the choices. With PLAINTEXT every one is false, whatever mechanism is
    /// held.
    /// </summary>
    private bool UsesSasl => _protocol is ConnectionProtocol.SaslPlaintext or ConnectionProtocol.SaslSsl;
    private bool UsesOAuth => UsesSasl && _mechanism == ConnectionMechanism.OAuthBearer;
    private bool UsesAwsIam => UsesSasl && _mechanism == ConnectionMechanism.AwsMskIam;
    /// <summary>
    /// The catch-all for SASL mechanisms that are none of OAuth, IAM or Kerberos. For example,
    /// SASL_SSL with SCRAM-SHA-512 gives true, and SASL_SSL with OAUTHBEARER gives false.
    /// </summary>
    private bool UsesPassword => UsesSasl && !UsesOAuth && !UsesAwsIam && !UsesKerberos;
    private bool UsesKerberos => UsesSasl && _mechanism == ConnectionMechanism.Gssapi;

    // Whether this build takes the principal and keytab in the connection.
    private bool UsesPrincipal => UsesKerberos && _features.KerberosByPrincipal;

    /// <summary>
    /// True for SSL and SASL_SSL; it decides whether the certificate authority and client identity
    /// are drawn and whether ChosenTls is sent at all.
    /// </summary>
    private bool UsesTls => _protocol is ConnectionProtocol.Ssl or ConnectionProtocol.SaslSsl;

    // The mechanisms offered, with Kerberos disabled rather than removed where this build lacks
    // it, so the person sees why they cannot use it.
    private IReadOnlyList<DropdownOption> Mechanisms => [.. TheMechanisms.Select(mechanism => mechanism != ConnectionMechanism.Gssapi || _features.Kerberos
        ? new DropdownOption { Key = mechanism.ToString(), Text = NameOf(mechanism) }
        : new DropdownOption
        {
            Key = mechanism.ToString(),
            Text = NameOf(mechanism),
            Disabled = true,
            Hint = Text["Connection_KerberosUnavailable"]
        })];

    // The choice of tunnel — nothing or SSH — with the SSH choice disabled, and saying why, where
    // this build cannot use it.
    private IReadOnlyList<DropdownOption> Tunnels =>
    [
        new DropdownOption { Key = NoTunnel, Text = Text["Connection_TunnelNone"] },
        new DropdownOption
        {
            Key = SshTunnel,
            Text = Text["Connection_TunnelSsh"],
            Disabled = UnavailableInTheDemo is not null,
            Hint = UnavailableInTheDemo
        }
    ];

    /// <summary>
    /// Keys come from nameof, so ChooseSshAuthentication can parse them straight back into the
    /// enum, and _sshAuthentication.ToString() matches the selected key.
    /// </summary>
    private IReadOnlyList<DropdownOption> SshAuthentications =>
    [
        new DropdownOption { Key = nameof(ConnectionSshAuthentication.Password), Text = Text["Connection_SshAuthPassword"] },
        new DropdownOption { Key = nameof(ConnectionSshAuthentication.PrivateKey), Text = Text["Connection_SshAuthKey"] }
    ];

    /// <summary>
    /// The default authentication value counts as the password choice unless it happens to be
    /// PrivateKey.
    /// </summary>
    private bool UsesSshKey => _sshAuthentication == ConnectionSshAuthentication.PrivateKey;

    /// <summary>
    /// Of the two keys, the drop-down shows FileAuthority while _caFromFile is true and
    /// SystemAuthority otherwise.
    /// </summary>
    private IReadOnlyList<DropdownOption> Authorities =>
    [
        new DropdownOption { Key = SystemAuthority, Text = Text["Connection_AuthoritySystem"] },
        new DropdownOption { Key = FileAuthority, Text = Text["Connection_AuthorityFile"] }
    ];

    /// <summary>
    /// Keys match the enum member names, so ChooseIdentity's Enum.Parse always succeeds for an
    /// offered option, and the drop-down's value is simply _identity.ToString().
    /// </summary>
    private IReadOnlyList<DropdownOption> Identities =>
    [
        new DropdownOption { Key = nameof(ConnectionIdentity.None), Text = Text["Connection_IdentityNone"] },
        new DropdownOption { Key = nameof(ConnectionIdentity.Pem), Text = Text["Connection_IdentityPem"] },
        new DropdownOption { Key = nameof(ConnectionIdentity.Pkcs12), Text = Text["Connection_IdentityPkcs12"] }
    ];

    // The kinds of file each browse button offers.
    private IReadOnlyList<FileKind> TheKeytabKinds =>
        [new FileKind(Text["Connection_KeytabFiles"], [".keytab"])];

    /// <summary>
    /// Offered by both the CA file and the client certificate browse buttons.
    /// </summary>
    private IReadOnlyList<FileKind> TheCertificateKinds =>
        [new FileKind(Text["Connection_CertificateFiles"], [".pem", ".crt", ".cer"])];

    /// <summary>
    /// Offered by the PEM client key browse button; the SSH key browse button offers FileKind.Any
    /// instead.
    /// </summary>
    private IReadOnlyList<FileKind> TheKeyKinds =>
        [new FileKind(Text["Connection_KeyFiles"], [".pem", ".key"])];

    /// <summary>
    /// Offered by the PKCS#12 keystore browse button.
    /// </summary>
    private IReadOnlyList<FileKind> TheKeystoreKinds =>
        [new FileKind(Text["Connection_KeystoreFiles"], [".p12", ".pfx"])];

    // An element identifier of this dialog's own, so two open at once never share one.
    private string IdOf(string field) => $"{_id}-{field}";

    /// <summary>
    /// Any entry counts, even one whose reason ErrorOf has no sentence for, so such a box is marked
    /// invalid with no message under it.
    /// </summary>
    private bool IsRefused(ConnectionField field) => _refused.ContainsKey(field);

    // The sentence for the reason the backend gave, or null for a field that was not refused.
    private string ErrorOf(ConnectionField field)
    {
        // A field with no entry, or with a reason outside this map, yields a null key, and a null
        // error draws no message.
        var key = _refused.TryGetValue(field, out var reason)
            ? reason switch
            {
                ConnectionRefusalReason.NameRequired => "Connection_NameRequired",
                ConnectionRefusalReason.NameTooLong => "Connection_NameTooLong",
                ConnectionRefusalReason.NameTaken => "Connection_NameTaken",
                ConnectionRefusalReason.ServersRequired => "Connection_ServersRequired",
                ConnectionRefusalReason.TooManyServers => "Connection_TooManyServers",
                ConnectionRefusalReason.PortOutOfRange => "Connection_PortOutOfRange",
                ConnectionRefusalReason.HostInvalid => "Connection_HostInvalid",
                ConnectionRefusalReason.UsernameRequired => "Connection_UsernameRequired",
                ConnectionRefusalReason.UsernameTooLong => "Connection_UsernameTooLong",
                ConnectionRefusalReason.PasswordRequired => "Connection_PasswordRequired",
                ConnectionRefusalReason.CaFileRequired => "Connection_CaFileRequired",
                ConnectionRefusalReason.ClientCertificateRequired => "Connection_ClientCertificateRequired",
                ConnectionRefusalReason.ClientKeyRequired => "Connection_ClientKeyRequired",
                ConnectionRefusalReason.KeystoreRequired => "Connection_KeystoreRequired",
                ConnectionRefusalReason.TokenEndpointRequired => "Connection_TokenEndpointRequired",
                ConnectionRefusalReason.TokenEndpointInvalid => "Connection_TokenEndpointInvalid",
                ConnectionRefusalReason.ClientIdRequired => "Connection_ClientIdRequired",
                ConnectionRefusalReason.ClientSecretRequired => "Connection_ClientSecretRequired",
                ConnectionRefusalReason.ExtensionsInvalid => "Connection_ExtensionsInvalid",
                ConnectionRefusalReason.UsernameNotAccepted => "Connection_UsernameNotAccepted",
                ConnectionRefusalReason.RegionRequired => "Connection_RegionRequired",
                ConnectionRefusalReason.RegionInvalid => "Connection_RegionInvalid",
                ConnectionRefusalReason.MechanismNeedsSaslSsl => "Connection_MechanismNeedsSaslSsl",
                ConnectionRefusalReason.KeytabNeedsPrincipal => "Connection_KeytabNeedsPrincipal",
                ConnectionRefusalReason.SshHostRequired => "Connection_SshHostRequired",
                ConnectionRefusalReason.SshPortOutOfRange => "Connection_SshPortOutOfRange",
                ConnectionRefusalReason.SshUsernameRequired => "Connection_SshUsernameRequired",
                ConnectionRefusalReason.SshPasswordRequired => "Connection_SshPasswordRequired",
                ConnectionRefusalReason.SshKeyRequired => "Connection_SshKeyRequired",
                ConnectionRefusalReason.TunnelNeedsPlaintext => "Connection_TunnelNeedsPlaintext",
                _ => null
            }
            : null;

        // Looks the sentence up in the dialog's localizer, so the wording lives in resources and
        // not in code.
        return key is not null ? Text[key].Value : null;
    }

    // Which tab a field's answer is on, so a question refused as a whole can say where it is.
    private static string TabOf(ConnectionField field) =>
        Array.IndexOf(TheGeneralFields, field) >= 0 ? GeneralTab
        : Array.IndexOf(TheSshFields, field) >= 0 ? SshTab
        : SecurityTab;

    // A typed answer clears its own fault and, unless it is the name, the last test result; a new
    // SSH host or port forgets the key that was trusted for the old one.
    private void Type(ConnectionField field, string value, Action<string> keep)
    {
        // The value is stored first, so the cleared refusal and test result below match the new
        // text when the render that follows runs.
        keep(value);
        // Only the typed field's own fault is cleared; refusals on other fields stay until those
        // fields change or the next save replaces them all.
        _refused.Remove(field);

        // Renaming cannot change whether the broker connects, so a success or error shown for the
        // other answers stays visible.
        if (field != ConnectionField.Name)
        {
            _tested = null;
        }

        // The trusted fingerprint belongs to one host and port; keeping it for a new one would
        // send a key the new host was never checked against.
        if (field is ConnectionField.SshHost or ConnectionField.SshPort)
        {
            _hostKey = null;
        }
    }

    // An answer with no fault of its own to clear still forgets the last test result.
    private void Retype(string value, Action<string> keep)
    {
        // Used by boxes that never carry a backend refusal (AWS profile, Kerberos service name and
        // principal, SSH passphrase), so only the test result needs clearing.
        keep(value);
        _tested = null;
    }

    /// <summary>
    /// Only moves the visible panel; no answer or refusal changes.
    /// </summary>
    private void SelectTab(string tab) => _tab = tab;

    // Whether the certificate authority comes from the operating system's store or from a file the
    // person picks. Choosing the store forgets any file picked before, so no path that no longer
    // applies slips into what is written down.
    private void ChooseAuthority(string authority)
    {
        // Any key other than FileAuthority counts as the system store.
        _caFromFile = authority == FileAuthority;
        _tested = null;

        if (!_caFromFile)
        {
            // With the store chosen, ChosenTls sends no CA file anyway; emptying the box as well
            // means that switching back to file starts blank.
            _caFile = string.Empty;
            _refused.Remove(ConnectionField.CaFile);
        }
    }

    // Choosing another client identity forgets the files, password and faults of the last one.
    private void ChooseIdentity(string identity)
    {
        // The key comes from Identities, so parsing succeeds for every offered option; an unknown
        // string would make Enum.Parse throw.
        _identity = Enum.Parse<ConnectionIdentity>(identity);
        _tested = null;
        ForgetIdentity();
    }

    /// <summary>
    /// Empties every identity box and fault whichever identity was chosen, because the PEM and
    /// PKCS#12 boxes share the key password.
    /// </summary>
    private void ForgetIdentity()
    {
        _certificate = string.Empty;
        _key = string.Empty;
        _keystore = string.Empty;
        _keyPassword = string.Empty;
        _refused.Remove(ConnectionField.ClientCertificate);
        _refused.Remove(ConnectionField.ClientKey);
        _refused.Remove(ConnectionField.Keystore);
        _refused.Remove(ConnectionField.KeyPassword);
    }

    // What a browse button hands back is taken as though it had been typed.
    private async Task BrowseAsync(ConnectionField field, IReadOnlyList<FileKind> kinds, Action<string> keep)
    {
        // The picker's answer is awaited on the UI's context, so the field is set and re-rendered
        // like any typed change.
        var picked = await Files.OpenAsync(kinds);
        if (picked is not null)
        {
            // Going through Type clears the field's refusal, the test result and, for SSH fields,
            // the trusted host key, just as typing the same path would.
            Type(field, picked, keep);
        }
    }

    // What a mechanism asks of the broker is cast off with the rest when another one is chosen.
    private void ChooseMechanism(string mechanism)
    {
        // Keys are the enum's ToString from Mechanisms, so parsing always finds the value that was
        // offered.
        _mechanism = Enum.Parse<ConnectionMechanism>(mechanism);
        _tested = null;

        // Each flag below is read after the new mechanism is stored, so every set of answers the
        // new mechanism does not use is emptied. For example, moving from SCRAM to OAUTHBEARER
        // keeps the OAuth boxes and empties the username and password.
        if (!UsesPassword)
        {
            ForgetPassword();
        }

        if (!UsesOAuth)
        {
            ForgetOAuth();
        }

        if (!UsesKerberos)
        {
            ForgetKerberos();
        }

        if (!UsesAwsIam)
        {
            // Only the region carries a refusal among the IAM answers; the optional profile has
            // none to remove.
            ForgetAwsIam();
        }
        else
        {
            // IAM needs the broker encrypted, so the protocol is moved to SASL_SSL.
            _protocol = ConnectionProtocol.SaslSsl;
            // Dropped because moving to SASL_SSL settles what this refusal complained of. No TLS
            // answers need clearing: SASL_SSL uses TLS, and any earlier move away from TLS had
            // already emptied them.
            _refused.Remove(ConnectionField.Mechanism);
        }
    }

    /// <summary>
    /// Clears the IAM answers and the region's refusal.
    /// </summary>
    private void ForgetAwsIam()
    {
        _region = string.Empty;
        _profile = string.Empty;
        _refused.Remove(ConnectionField.Region);
    }

    private void ForgetKerberos()
    {
        // Puts the service name back to the usual Kafka default rather than empty, so choosing
        // Kerberos again starts from a working value.
        _serviceName = TheKafkaService;
        _principal = string.Empty;
        _keytab = string.Empty;
        _refused.Remove(ConnectionField.Keytab);
    }

    // The username and password are cast off when a mechanism that does not take them is chosen.
    private void ForgetPassword()
    {
        // Called from ChooseMechanism and Choose whenever the username and password would no
        // longer be sent.
        _username = string.Empty;
        _password = string.Empty;
        _refused.Remove(ConnectionField.Username);
        _refused.Remove(ConnectionField.Password);
    }

    private void ForgetOAuth()
    {
        // All five OAuth answers and their five possible faults go together, so none can outlive
        // the mechanism that asked for them.
        _tokenEndpoint = string.Empty;
        _clientId = string.Empty;
        _clientSecret = string.Empty;
        _scope = string.Empty;
        _extensions = string.Empty;
        _refused.Remove(ConnectionField.TokenEndpoint);
        _refused.Remove(ConnectionField.ClientId);
        _refused.Remove(ConnectionField.ClientSecret);
        _refused.Remove(ConnectionField.Extensions);
        _refused.Remove(ConnectionField.Scope);
    }

    // Choosing a protocol forgets the credentials and encryption answers it no longer uses, so two
    // answers that make no sense together are never held.
    private void Choose(ConnectionProtocol protocol)
    {
        // The new protocol is stored first; UsesSasl, UsesAwsIam and UsesTls below are read
        // against it.
        _protocol = protocol;
        _tested = null;
        // Choosing any protocol counts as an answer to a protocol refusal, such as
        // MechanismNeedsSaslSsl, so the message under the protocol control goes away.
        _refused.Remove(ConnectionField.Protocol);

        // A mechanism only fits the listener it was offered for.
        if (!UsesSasl || (UsesAwsIam && protocol != ConnectionProtocol.SaslSsl))
        {
            // The mechanism returns to the enum's default and every mechanism's answers are
            // emptied. For example, IAM on SASL_SSL moved to SASL_PLAINTEXT resets here, while
            // SCRAM moved to SASL_PLAINTEXT keeps its username and password.
            _mechanism = default;
            ForgetPassword();
            ForgetOAuth();
            ForgetAwsIam();
            ForgetKerberos();
        }

        // Leaving SSL and SASL_SSL drops the certificate authority and client identity entirely,
        // so moving back to a TLS protocol starts from the system store with no identity.
        if (!UsesTls)
        {
            _caFromFile = false;
            _caFile = string.Empty;
            _identity = ConnectionIdentity.None;
            _refused.Remove(ConnectionField.CaFile);
            ForgetIdentity();
        }
    }

    // Choosing a tunnel reveals the fields it needs and casts off what they hold when the choice
    // does not need them, so nothing an earlier answer left behind is sent.
    private void ChooseTunnel(string tunnel)
    {
        // Any key other than SshTunnel counts as no tunnel.
        _tunnelled = tunnel == SshTunnel;
        _tested = null;

        if (!_tunnelled)
        {
            _sshHost = string.Empty;
            // The port goes back to 22 rather than empty, so turning the tunnel on again shows the
            // usual default.
            _sshPort = TheSshPort;
            _sshUsername = string.Empty;
            // Goes back to the enum's default, and the trusted fingerprint is forgotten along with
            // the host it belonged to.
            _sshAuthentication = default;
            _hostKey = null;
            ForgetSshSecrets();
            _refused.Remove(ConnectionField.SshHost);
            _refused.Remove(ConnectionField.SshPort);
            _refused.Remove(ConnectionField.SshUsername);
            // With no tunnel there is nothing left for a tunnel-related protocol fault to refer
            // to, so any refusal on the protocol goes too.
            _refused.Remove(ConnectionField.Protocol);
        }
    }

    // The key file and its passphrase answer to the private-key choice, the password to the
    // account choice; neither set's answer is kept past a choice of the other.
    private void ChooseSshAuthentication(string authentication)
    {
        // Keys come from SshAuthentications, built with nameof, so the parse finds the offered
        // value.
        _sshAuthentication = Enum.Parse<ConnectionSshAuthentication>(authentication);
        _tested = null;
        // Every SSH secret is emptied whichever way the choice goes, because the key file,
        // passphrase and password each belong to only one of the two choices.
        ForgetSshSecrets();
    }

    /// <summary>
    /// The passphrase has no refusal to remove, since it is typed through Retype.
    /// </summary>
    private void ForgetSshSecrets()
    {
        _sshPassword = string.Empty;
        _sshKey = string.Empty;
        _sshPassphrase = string.Empty;
        _refused.Remove(ConnectionField.SshPassword);
        _refused.Remove(ConnectionField.SshKey);
    }

    // Keeps the trusted key and checks again, so that very check sends the key along.
    private Task TrustAsync(HostKeyView key)
    {
        // Closes the question before the test runs again, so a second unknown-key answer can raise
        // a fresh one.
        _askedKey = null;
        // ChosenTunnel sends this fingerprint as HostKeyFingerprint, so the next test reaches the
        // host with the key already accepted.
        _hostKey = key.Fingerprint;

        // The previous test had finished, and its finally block reset _testing, so this call is
        // not turned away by the busy guard.
        return TestAsync();
    }

    /// <summary>
    /// The fingerprint stays unset, so the next test meets the same question again.
    /// </summary>
    private void KeepUntrusted() => _askedKey = null;

    protected override async Task OnInitializedAsync()
    {
        // Runs before the first await, so the render Blazor makes while the features query is
        // pending already shows the saved answers and the chosen tab.
        Fill();

        // Until this answers, every Kerberos option stays on; once it does, Kerberos can be
        // disabled in the drop-down and the principal and keytab hidden.
        _features = await Dispatcher.QueryAsync(new GetKafkaFeatures());
    }

    // The box a refusal pointed at takes the cursor once it has rendered.
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // _toFocus is set only by ShowFirstRefused, so most renders pass straight through here.
        if (_toFocus is { } control)
        {
            // Cleared before awaiting, so a render that happens during the focus call does not
            // move the cursor a second time.
            _toFocus = null;
            await control.FocusAsync();
        }
    }

    // The first drawn box an edited connection is missing a secret for takes the cursor, or the
    // name box for a new one.
    private Task FocusTheFirstAsync()
    {
        // Takes the first missing secret whose box has been captured, in the store's order. For
        // example, with [ClientSecret, SshPassword] missing and the mechanism no longer OAuth, the
        // client secret box was never drawn, so the SSH password box is chosen.
        var first = Editing?.MissingSecrets.FirstOrDefault(field => TextFields.Any(drawn => drawn.Field == field && drawn.Control is not null));
        // With no missing secret that has a box, as for a new connection, the name box takes the
        // cursor.
        var control = first is { } missing
            ? TextFields.First(drawn => drawn.Field == missing).Control
            : _nameField;

        // The name box may not be captured yet when this runs, and a null control then finishes at
        // once.
        return control?.FocusAsync()
            ?? Task.CompletedTask;
    }

    // Each field with its box, in the order they are drawn; the protocol has no box of its own.
    private (ConnectionField Field, TextField Control)[] TextFields => new[]
    {
        (ConnectionField.Name, _nameField),
        (ConnectionField.Servers, _serversField),
        (ConnectionField.Protocol, (TextField)null),
        (ConnectionField.CaFile, _caFileField),
        (ConnectionField.ClientCertificate, _certificateField),
        (ConnectionField.ClientKey, _keyField),
        (ConnectionField.Keystore, _keystoreField),
        (ConnectionField.KeyPassword, _keyPasswordField),
        (ConnectionField.Username, _usernameField),
        (ConnectionField.Password, _passwordField),
        (ConnectionField.TokenEndpoint, _tokenEndpointField),
        (ConnectionField.ClientId, _clientIdField),
        (ConnectionField.ClientSecret, _clientSecretField),
        (ConnectionField.Scope, _scopeField),
        (ConnectionField.Extensions, _extensionsField),
        (ConnectionField.Region, _regionField),
        (ConnectionField.Keytab, _keytabField),
        (ConnectionField.SshHost, _sshHostField),

        (ConnectionField.SshPort, _sshPortField),
        (ConnectionField.SshUsername, _sshUsernameField),
        (ConnectionField.SshPassword, _sshPasswordField),
        (ConnectionField.SshKey, _sshKeyField),
        (ConnectionField.SshKeyPassphrase, _sshPassphraseField)
    };

    /// <summary>
    /// Copies a saved connection into the fields; for a new connection every field keeps the
    /// default it was declared with.
    /// </summary>
    private void Fill()
    {
        if (Editing is not { } connection)
        {
            return;
        }

        // Edited values are copied without going through Type or Choose, so nothing is cleared or
        // forgotten while filling.
        _name = connection.Name;
        _servers = connection.Servers;
        _protocol = connection.Protocol;
        // A saved connection with no mechanism leaves the enum's default, which is sent only if a
        // SASL protocol is chosen.
        _mechanism = connection.Mechanism ?? default;
        _username = connection.Username ?? string.Empty;
        _password = connection.Password;

        if (connection.Tls is { } tls)
        {
            // The CA box opens in file mode only when the saved connection named a CA file.
            _caFromFile = tls.CaFile is not null;
            _caFile = tls.CaFile ?? string.Empty;
            _identity = tls.Identity;
            _certificate = tls.ClientCertificate ?? string.Empty;
            _key = tls.ClientKey ?? string.Empty;
            _keystore = tls.Keystore ?? string.Empty;
            // The key password comes from the connection itself, not from its TLS settings, since
            // it is kept as a secret apart from the file paths.
            _keyPassword = connection.KeyPassword;
        }

        if (connection.OAuth is { } oAuth)
        {
            _tokenEndpoint = oAuth.TokenEndpoint ?? string.Empty;
            _clientId = oAuth.ClientId ?? string.Empty;
            // The client secret is likewise read from the connection, not from its OAuth settings.
            _clientSecret = connection.ClientSecret;
            _scope = oAuth.Scope ?? string.Empty;
            _extensions = oAuth.Extensions ?? string.Empty;
        }

        if (connection.AwsIam is { } awsIam)
        {
            _region = awsIam.Region ?? string.Empty;
            _profile = awsIam.Profile ?? string.Empty;
        }

        if (connection.Tunnel is { } tunnel)
        {
            // A saved tunnel means it was on; a blank saved port falls back to 22, like a new
            // connection.
            _tunnelled = true;
            _sshHost = tunnel.Host ?? string.Empty;
            _sshPort = tunnel.Port ?? TheSshPort;
            _sshUsername = tunnel.Username ?? string.Empty;
            _sshAuthentication = tunnel.Authentication;
            _sshKey = tunnel.KeyFile ?? string.Empty;
            _sshPassword = connection.SshPassword;
            _sshPassphrase = connection.SshKeyPassphrase;
            // The saved fingerprint is sent again on the next test, so a host already trusted is
            // not asked about once more.
            _hostKey = tunnel.HostKeyFingerprint;
        }

        if (connection.Kerberos is { } kerberos)
        {
            // A missing saved service name falls back to the usual Kafka one, matching a new
            // connection.
            _serviceName = kerberos.ServiceName ?? TheKafkaService;
            _principal = kerberos.Principal ?? string.Empty;
            _keytab = kerberos.Keytab ?? string.Empty;
        }

        // Open on the tab of the first secret the store no longer holds.
        if (connection.MissingSecrets.Count > 0)
        {
            // TabOf maps the first missing secret to its tab: ClientSecret opens the security tab
            // and SshPassword the SSH tab. FocusTheFirstAsync may still put the cursor in a later
            // secret if the first has no box drawn.
            _tab = TabOf(connection.MissingSecrets[0]);
        }
    }

    // Takes the person to the first refused box, in the order the boxes are drawn. A fault on the
    // protocol has no box of its own and is shown under the protocol choice on the general tab.
    private void ShowFirstRefused()
    {
        // The search follows the drawn order of TextFields. With refusals on Password and Name,
        // Name is found first. When nothing matches, FirstOrDefault returns a default pair whose
        // field is the enum's default and whose control is null.
        var (field, control) = TextFields.FirstOrDefault(drawn => IsRefused(drawn.Field));

        // The second test matters because the default pair's field need not be refused. Since
        // Protocol sits third in the order, refusals on both Protocol and Username lead here, to
        // the general tab, with no cursor move.
        if (field is ConnectionField.Protocol && IsRefused(ConnectionField.Protocol))
        {
            _tab = GeneralTab;
            return;
        }

        // The answer named a field this form has nowhere to show a fault on, so there is nothing
        // to take the person to.
        if (control is null)
        {
            // This also covers a refusal only on a field with no entry in TextFields, such as the
            // mechanism: the tab stays as it is.
            return;
        }

        // TabOf places the field: a Servers refusal opens the general tab, ClientKey the security
        // tab and SshPort the SSH tab. All panels stay drawn, so the box exists before the focus
        // runs.
        _tab = TabOf(field);
        // Remembered so the draw after moves the cursor there.
        _toFocus = control;
    }

    // Asks the backend rather than checking here: what comes back is either the saved
    // connection's identifier or the fields it refused and why, which are marked on their boxes.
    private async Task SaveAsync()
    {
        // Submitting again while a save is pending does nothing; the Save button is also disabled
        // while this is set.
        if (_saving)
        {
            return;
        }

        _saving = true;

        try
        {
            // A null identifier means the backend refused, and the refusals list says which fields
            // and why.
            var (savedId, refusals) = await SendAsync();

            // Every save replaces the whole set, so a fault the backend no longer reports
            // disappears even from a box that was never retyped.
            _refused.Clear();
            foreach (var refusal in refusals)
            {
                // TryAdd keeps the first reason when the backend names a field twice; the test
                // path uses the indexer, so a later reason wins there.
                _refused.TryAdd(refusal.Field, refusal.Reason);
            }

            if (savedId is { } id)
            {
                // The identifier is handed up to the parent, which decides what happens next to
                // the dialog.
                await OnSaved.InvokeAsync(id);
            }
            else
            {
                // A refusal with an empty list marks no box and moves nothing, since
                // ShowFirstRefused finds no refused field.
                ShowFirstRefused();
            }
        }
        finally
        {
            // Reset in finally so an exception from the dispatcher or the parent's callback still
            // leaves Save usable again.
            _saving = false;
        }
    }

    // Changes the edited connection or saves a new one. An edited connection that is no longer
    // there is answered with its identifier, as though it had been saved.
    private async Task<(Guid? Id, IReadOnlyList<ConnectionRefusal> Refusals)> SendAsync()
    {
        // Only answers the current choices draw are sent: the mechanism only with SASL, the
        // username and password only for a password mechanism.
        ConnectionMechanism? mechanism = UsesSasl ? _mechanism : null;
        var username = UsesPassword ? _username : null;
        var password = UsesPassword ? _password : null;

        if (Editing is { } editing)
        {
            // ChosenTls sends the CA file only in file mode, the certificate and key only for PEM
            // and the keystore only for PKCS#12, and every Chosen property sends null when its
            // section does not apply.
            var edited = await Dispatcher.SendAsync(new EditConnection(editing.Id, _name, _servers, _protocol, mechanism, username, password)
            {
                Tls = ChosenTls,
                KeyPassword = ChosenKeyPassword,
                OAuth = ChosenOAuth,
                ClientSecret = ChosenClientSecret,
                AwsIam = ChosenAwsIam,
                Kerberos = ChosenKerberos,
                Tunnel = ChosenTunnel,
                SshPassword = ChosenSshPassword,
                SshKeyPassphrase = ChosenSshPassphrase
            });

            // Any other outcome gives no identifier, which SaveAsync treats as a refusal and
            // answers by marking the listed fields.
            Guid? editedId = edited.IsSaved || edited.IsMissing ? editing.Id : null;
            return (editedId, edited.Refusals);
        }

        // A new connection carries the same Chosen parts as an edit and differs only in having no
        // identifier to send.
        var saved = await Dispatcher.SendAsync(new SaveNewConnection(_name, _servers, _protocol, mechanism, username, password)
        {
            Tls = ChosenTls,
            KeyPassword = ChosenKeyPassword,
            OAuth = ChosenOAuth,
            ClientSecret = ChosenClientSecret,
            AwsIam = ChosenAwsIam,
            Kerberos = ChosenKerberos,
            Tunnel = ChosenTunnel,
            SshPassword = ChosenSshPassword,
            SshKeyPassphrase = ChosenSshPassphrase
        });

        // The backend's identifier for the new connection, or null along with the refusals.
        return (saved.Id, saved.Refusals);
    }

    // Asks whether the answers so far connect, without saving them or leaving the dialog.
    private async Task TestAsync()
    {
        // Pressing Test while a test is running does nothing; the button is also disabled while
        // this is set.
        if (_testing)
        {
            return;
        }

        _testing = true;
        // Cleared at the start so that an old success or error is not shown beside the new answer,
        // even if the test ends in field refusals.
        _tested = null;

        try
        {
            // Builds the same parts as a save, minus the name, so the test checks what a save
            // would store.
            var answer = await Dispatcher.SendAsync(new TestConnection(
                _servers,
                _protocol,
                UsesSasl ? _mechanism : null,
                UsesPassword ? _username : null,
                UsesPassword ? _password : null)
            {
                Tls = ChosenTls,
                KeyPassword = ChosenKeyPassword,
                OAuth = ChosenOAuth,
                ClientSecret = ChosenClientSecret,
                AwsIam = ChosenAwsIam,
                Kerberos = ChosenKerberos,

                Tunnel = ChosenTunnel,
                SshPassword = ChosenSshPassword,
                SshKeyPassphrase = ChosenSshPassphrase
            });

            // An unrecognised host key stops the check before the broker is asked anything, and
            // is asked about rather than pressed past; the check runs again once it is trusted.
            if (answer.Refusal is { Reason: ClusterRefusalReason.SshHostUnknown, HostKey: { } host })
            {
                // An unknown-host refusal without a host key is not caught here and falls through
                // to be shown as an ordinary test error.
                _askedKey = host;
                return;
            }

            // Field refusals mark their boxes and no result line is shown, because _tested stays
            // null.
            if (answer.Fields.Count > 0)
            {
                foreach (var refusal in answer.Fields)
                {
                    // Unlike a save, a test adds to the refusals already held without clearing
                    // them, and a repeated field takes the last reason given.
                    _refused[refusal.Field] = refusal.Reason;
                }

                ShowFirstRefused();
            }
            else
            {
                // Either a cluster, which draws the success line, or a refusal not tied to a
                // field, which draws the error line.
                _tested = answer;
            }
        }
        finally
        {
            // Runs even after the early return for an unknown host key, so TrustAsync can start a
            // fresh test.
            _testing = false;
        }
    }

    // Only the boxes the chosen encryption offers are sent, so nothing a previous choice left
    // behind slips into what is written down.
    private ConnectionTls ChosenTls => UsesTls
        ? new ConnectionTls
        {
            CaFile = _caFromFile ? _caFile : null,
            Identity = _identity,
            ClientCertificate = _identity == ConnectionIdentity.Pem ? _certificate : null,
            ClientKey = _identity == ConnectionIdentity.Pem ? _key : null,
            Keystore = _identity == ConnectionIdentity.Pkcs12 ? _keystore : null
        }
        : null;

    // The key's passphrase means nothing once the key itself is gone.
    private string ChosenKeyPassword =>
        UsesTls && _identity != ConnectionIdentity.None && _keyPassword.Length > 0 ? _keyPassword : null;

    /// <summary>
    /// Sent only with OAUTHBEARER on a SASL protocol. The endpoint and client id go as typed, even
    /// empty, so the backend reports them as missing; blank scope and extensions go as null.
    /// </summary>
    private ConnectionOAuth ChosenOAuth => UsesOAuth
        ? new ConnectionOAuth
        {
            TokenEndpoint = _tokenEndpoint,
            ClientId = _clientId,
            Scope = string.IsNullOrWhiteSpace(_scope) ? null : _scope,
            Extensions = string.IsNullOrWhiteSpace(_extensions) ? null : _extensions
        }
        : null;

    // An empty box sends no secret rather than an empty one.
    private string ChosenClientSecret =>
        UsesOAuth && _clientSecret.Length > 0 ? _clientSecret : null;

    /// <summary>
    /// The region goes as typed, even empty, so the backend can report it as RegionRequired; a
    /// blank profile goes as null.
    /// </summary>
    private ConnectionAwsIam ChosenAwsIam => UsesAwsIam
        ? new ConnectionAwsIam { Region = _region, Profile = string.IsNullOrWhiteSpace(_profile) ? null : _profile }
        : null;

    // The Kerberos service name, and a principal and keytab only where this build takes them.
    private ConnectionKerberos ChosenKerberos => UsesKerberos
        ? new ConnectionKerberos
        {
            ServiceName = string.IsNullOrWhiteSpace(_serviceName) ? null : _serviceName,
            Principal = UsesPrincipal && !string.IsNullOrWhiteSpace(_principal) ? _principal : null,
            Keytab = UsesPrincipal && !string.IsNullOrWhiteSpace(_keytab) ? _keytab : null
        }
        : null;

    // Only the fields the chosen tunnel has are sent, so nothing an earlier choice left behind
    // slips into what is written down.
    private ConnectionSshTunnel ChosenTunnel => _tunnelled
        ? new ConnectionSshTunnel
        {
            Host = _sshHost,
            Port = string.IsNullOrWhiteSpace(_sshPort) ? null : _sshPort,
            Username = _sshUsername,
            Authentication = _sshAuthentication,
            KeyFile = UsesSshKey ? _sshKey : null,
            HostKeyFingerprint = _hostKey
        }
        : null;

    // The SSH password goes only with the password choice, the key's passphrase only with the key
    // choice.
    private string ChosenSshPassword =>
        _tunnelled && !UsesSshKey && _sshPassword.Length > 0 ? _sshPassword : null;

    /// <summary>
    /// An empty passphrase goes as null, like every other secret in the dialog.
    /// </summary>
    private string ChosenSshPassphrase =>
        _tunnelled && UsesSshKey && _sshPassphrase.Length > 0 ? _sshPassphrase : null;

    /// <summary>
    /// Sequence numbers are fixed for each position in the code, which Blazor's diffing relies on,
    /// and each box uses its own range, so a new element needs numbers not used elsewhere in this
    /// method.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The whole form is the Dialog's child content, with Test and its result in FooterStart
        // and Cancel and Save in Buttons; the host key question is drawn after the Dialog closes.
        builder.OpenComponent<Dialog>(0);
        builder.AddComponentParameter(1, "Title", Title);
        builder.AddComponentParameter(2, "SizeKey", "connection");
        builder.AddComponentParameter(3, "MinimumWidth", TheLeastWidth);
        builder.AddComponentParameter(4, "MinimumHeight", TheLeastHeight);
        // Submitting the Dialog runs SaveAsync; the Save button below is of submit type, so
        // pressing it comes here too.
        builder.AddComponentParameter(5, "OnSubmit", EventCallback.Factory.Create(this, SaveAsync));
        builder.AddComponentParameter(6, "OnCancel", EventCallback.Factory.Create(this, OnCancel));
        // When the Dialog raises OnHeld, FocusTheFirstAsync puts the cursor in a missing secret's
        // box or in the name box.
        builder.AddComponentParameter(7, "OnHeld", EventCallback.Factory.Create(this, FocusTheFirstAsync));
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(form =>
        {
            form.OpenElement(9, "div");
            form.AddAttribute(10, "class", "connection-dialog-tabs");
            // A bare attribute name with no value, which the isolated stylesheet matches; every
            // element drawn here carries it.
            form.AddAttribute(11, CssScope);
            form.OpenComponent<HeaderTabs>(12);
            form.AddComponentParameter(13, "Tabs", Tabs);
            form.AddComponentParameter(14, "Selected", _tab);
            form.AddComponentParameter(15, "Label", Text["Connection_Tabs"].Value);
            // Tab clicks only change _tab; no answer is touched.
            form.AddComponentParameter(16, "OnSelect", EventCallback.Factory.Create<string>(this, SelectTab));
            form.CloseComponent();
            form.CloseElement();

            // The general tab.
            form.OpenElement(18, "div");
            form.AddAttribute(19, "id", IdOf(GeneralTab));
            form.AddAttribute(20, "class", "connection-dialog-form");
            form.AddAttribute(21, "role", "tabpanel");
            // Blazor leaves out a boolean attribute whose value is false, so only the panels not
            // chosen get hidden.
            form.AddAttribute(22, "hidden", _tab != GeneralTab);
            form.AddAttribute(23, CssScope);

            // Every text box follows one pattern: the value from its field, changes through Type
            // or Retype, invalid state and error from the refusals, and a reference captured for
            // focusing.
            form.OpenComponent<LabelledInput>(24);
            form.AddComponentParameter(25, "Label", Text["Connection_Name"].Value);
            form.AddComponentParameter(26, "For", IdOf("name"));
            form.AddAttribute(27, "ChildContent", (RenderFragment)(box =>
            {
                box.OpenComponent<TextField>(28);
                box.AddComponentParameter(29, "id", IdOf("name"));
                box.AddComponentParameter(30, "Value", _name);
                // Typing the name clears only its own fault and keeps any test result.
                box.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.Name, value, typed => _name = typed)));
                box.AddComponentParameter(32, "Invalid", IsRefused(ConnectionField.Name));
                box.AddComponentParameter(33, "Error", ErrorOf(ConnectionField.Name));
                box.AddComponentReferenceCapture(34, reference => _nameField = (TextField)reference);
                box.CloseComponent();
            }));
            form.CloseComponent();

            form.OpenComponent<LabelledInput>(36);
            form.AddComponentParameter(37, "Label", Text["Connection_Servers"].Value);
            form.AddComponentParameter(38, "For", IdOf("servers"));
            form.AddAttribute(39, "ChildContent", (RenderFragment)(box =>
            {
                box.OpenComponent<TextField>(40);
                box.AddComponentParameter(41, "id", IdOf("servers"));
                box.AddComponentParameter(42, "Value", _servers);
                box.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.Servers, value, typed => _servers = typed)));
                box.AddComponentParameter(44, "Monospace", true);
                box.AddComponentParameter(45, "Hint", Text["Connection_ServersHint"].Value);
                box.AddComponentParameter(46, "Invalid", IsRefused(ConnectionField.Servers));
                box.AddComponentParameter(47, "Error", ErrorOf(ConnectionField.Servers));
                box.AddComponentReferenceCapture(48, reference => _serversField = (TextField)reference);
                box.CloseComponent();
            }));
            form.CloseComponent();

            form.OpenComponent<LabelledInput>(50);
            form.AddComponentParameter(51, "Label", Text["Connection_Security"].Value);
            form.AddComponentParameter(52, "LabelId", IdOf(SecurityTab));
            form.AddAttribute(53, "ChildContent", (RenderFragment)(box =>
            {
                box.OpenComponent<SegmentedControl<ConnectionProtocol>>(54);
                box.AddComponentParameter(55, "Options", (IReadOnlyList<ConnectionProtocol>)TheProtocols);
                box.AddComponentParameter(56, "TextOf", new Func<ConnectionProtocol, string>(NameOf));
                box.AddComponentParameter(57, "Value", _protocol);
                // A protocol change goes through Choose, which empties the answers the new
                // protocol cannot use before the next render draws the security tab.
                box.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<ConnectionProtocol>(this, Choose));
                box.AddComponentParameter(59, "LabelledBy", IdOf(SecurityTab));
                box.CloseComponent();

                // The protocol has no text box, so its refusal is drawn as an alert under the
                // segmented control instead.
                var protocolError = ErrorOf(ConnectionField.Protocol);
                if (protocolError is not null)
                {
                    box.OpenElement(60, "span");
                    box.AddAttribute(61, "class", "connection-dialog-protocol-error");
                    box.AddAttribute(62, "role", "alert");
                    box.AddAttribute(63, CssScope);
                    box.OpenComponent<Icon>(64);
                    box.AddComponentParameter(65, "Name", "status/error");
                    box.CloseComponent();
                    box.OpenComponent<Hint>(67);
                    box.AddAttribute(68, "ChildContent", (RenderFragment)(hint => hint.AddContent(69, protocolError)));
                    box.CloseComponent();
                    box.CloseElement();
                }
            }));
            form.CloseComponent();
            form.CloseElement();

            // The security tab.
            form.OpenElement(71, "div");
            form.AddAttribute(72, "id", IdOf(SecurityTab));
            form.AddAttribute(73, "class", "connection-dialog-form");
            form.AddAttribute(74, "role", "tabpanel");
            form.AddAttribute(75, "hidden", _tab != SecurityTab);
            form.AddAttribute(76, CssScope);

            // PLAINTEXT is the only protocol with neither TLS nor SASL, so only then does the
            // security tab show the hint that there is nothing to set.
            if (!UsesTls && !UsesSasl)
            {
                form.OpenElement(77, "div");
                form.AddAttribute(78, "class", "connection-dialog-nothing");
                form.AddAttribute(79, CssScope);
                form.OpenComponent<Hint>(80);
                form.AddAttribute(81, "ChildContent", (RenderFragment)(hint => hint.AddContent(82, Text["Connection_NoSecurity"].Value)));
                form.CloseComponent();
                form.CloseElement();
            }

            if (UsesTls)
            {
                form.OpenComponent<LabelledInput>(83);
                form.AddComponentParameter(84, "Label", Text["Connection_Authority"].Value);
                form.AddComponentParameter(85, "For", IdOf("authority"));
                form.AddComponentParameter(86, "LabelId", IdOf("authority-label"));
                form.AddAttribute(87, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<Dropdown>(88);
                    box.AddComponentParameter(89, "id", IdOf("authority"));
                    box.AddComponentParameter(90, "aria-labelledby", IdOf("authority-label"));
                    box.AddComponentParameter(91, "Options", Authorities);
                    // The drop-down's value is derived from _caFromFile rather than stored, so it
                    // always agrees with whether the file box is drawn.
                    box.AddComponentParameter(92, "Value", _caFromFile ? FileAuthority : SystemAuthority);
                    box.AddComponentParameter(93, "ValueChanged", EventCallback.Factory.Create<string>(this, ChooseAuthority));
                    box.CloseComponent();
                }));
                form.CloseComponent();

                // The CA file box exists only in file mode, so its captured reference stays null
                // until file mode has been chosen at least once.
                if (_caFromFile)
                {
                    form.OpenComponent<LabelledInput>(94);
                    form.AddComponentParameter(95, "Label", Text["Connection_CaFile"].Value);
                    form.AddComponentParameter(96, "For", IdOf("ca-file"));
                    form.AddComponentParameter(97, "Indented", true);
                    form.AddAttribute(98, "ChildContent", (RenderFragment)(box =>
                    {
                        box.OpenComponent<TextField>(99);
                        box.AddComponentParameter(100, "id", IdOf("ca-file"));
                        box.AddComponentParameter(101, "Value", _caFile);
                        box.AddComponentParameter(102, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.CaFile, value, typed => _caFile = typed)));
                        box.AddComponentParameter(103, "Monospace", true);
                        box.AddComponentParameter(104, "Hint", Text["Connection_CaFileHint"].Value);
                        box.AddComponentParameter(105, "InlineIcon", "inline/browse");
                        box.AddComponentParameter(106, "InlineIconLabel", Text["Connection_Browse"].Value);
                        box.AddComponentParameter(107, "InlineIconUnavailable", UnavailableInTheDemo);
                        // Browsing goes through BrowseAsync, so a picked file clears the box's
                        // fault just as typing would; in the preview build the icon is marked
                        // unavailable.
                        box.AddComponentParameter(108, "OnInlineIcon", EventCallback.Factory.Create(this, () => BrowseAsync(ConnectionField.CaFile, TheCertificateKinds, picked => _caFile = picked)));
                        box.AddComponentParameter(109, "Invalid", IsRefused(ConnectionField.CaFile));
                        box.AddComponentParameter(110, "Error", ErrorOf(ConnectionField.CaFile));
                        box.AddComponentReferenceCapture(111, reference => _caFileField = (TextField)reference);
                        box.CloseComponent();
                    }));
                    form.CloseComponent();
                }

                form.OpenComponent<LabelledInput>(112);
                form.AddComponentParameter(113, "Label", Text["Connection_ClientCertificate"].Value);
                form.AddComponentParameter(114, "For", IdOf("identity"));
                form.AddComponentParameter(115, "LabelId", IdOf("identity-label"));
                form.AddAttribute(116, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<Dropdown>(117);
                    box.AddComponentParameter(118, "id", IdOf("identity"));
                    box.AddComponentParameter(119, "aria-labelledby", IdOf("identity-label"));
                    box.AddComponentParameter(120, "Options", Identities);
                    // Matches the nameof keys in Identities, so the selected option follows
                    // _identity.
                    box.AddComponentParameter(121, "Value", _identity.ToString());
                    box.AddComponentParameter(122, "ValueChanged", EventCallback.Factory.Create<string>(this, ChooseIdentity));
                    box.CloseComponent();
                }));
                form.CloseComponent();

                // Only the boxes of the chosen identity are drawn; None draws nothing beneath the
                // drop-down.
                if (_identity == ConnectionIdentity.Pem)
                {
                    form.OpenComponent<LabelledInput>(123);
                    form.AddComponentParameter(124, "Label", Text["Connection_Certificate"].Value);
                    form.AddComponentParameter(125, "For", IdOf("certificate"));
                    form.AddComponentParameter(126, "Indented", true);
                    form.AddAttribute(127, "ChildContent", (RenderFragment)(box =>
                    {
                        box.OpenComponent<TextField>(128);
                        box.AddComponentParameter(129, "id", IdOf("certificate"));
                        box.AddComponentParameter(130, "Value", _certificate);
                        box.AddComponentParameter(131, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.ClientCertificate, value, typed => _certificate = typed)));
                        box.AddComponentParameter(132, "Monospace", true);
                        box.AddComponentParameter(133, "InlineIcon", "inline/browse");
                        box.AddComponentParameter(134, "InlineIconLabel", Text["Connection_Browse"].Value);
                        box.AddComponentParameter(135, "InlineIconUnavailable", UnavailableInTheDemo);
                        box.AddComponentParameter(136, "OnInlineIcon", EventCallback.Factory.Create(this, () => BrowseAsync(ConnectionField.ClientCertificate, TheCertificateKinds, picked => _certificate = picked)));
                        box.AddComponentParameter(137, "Invalid", IsRefused(ConnectionField.ClientCertificate));
                        box.AddComponentParameter(138, "Error", ErrorOf(ConnectionField.ClientCertificate));
                        box.AddComponentReferenceCapture(139, reference => _certificateField = (TextField)reference);
                        box.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<LabelledInput>(141);
                    form.AddComponentParameter(142, "Label", Text["Connection_Key"].Value);
                    form.AddComponentParameter(143, "For", IdOf("key"));
                    form.AddComponentParameter(144, "Indented", true);
                    form.AddAttribute(145, "ChildContent", (RenderFragment)(box =>
                    {
                        box.OpenComponent<TextField>(146);
                        box.AddComponentParameter(147, "id", IdOf("key"));
                        box.AddComponentParameter(148, "Value", _key);
                        box.AddComponentParameter(149, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.ClientKey, value, typed => _key = typed)));
                        box.AddComponentParameter(150, "Monospace", true);
                        box.AddComponentParameter(151, "InlineIcon", "inline/browse");
                        box.AddComponentParameter(152, "InlineIconLabel", Text["Connection_Browse"].Value);
                        box.AddComponentParameter(153, "InlineIconUnavailable", UnavailableInTheDemo);
                        box.AddComponentParameter(154, "OnInlineIcon", EventCallback.Factory.Create(this, () => BrowseAsync(ConnectionField.ClientKey, TheKeyKinds, picked => _key = picked)));
                        box.AddComponentParameter(155, "Invalid", IsRefused(ConnectionField.ClientKey));
                        box.AddComponentParameter(156, "Error", ErrorOf(ConnectionField.ClientKey));
                        box.AddComponentReferenceCapture(157, reference => _keyField = (TextField)reference);
                        box.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<LabelledInput>(159);
                    form.AddComponentParameter(160, "Label", Text["Connection_KeyPassword"].Value);
                    form.AddComponentParameter(161, "For", IdOf("key-password"));
                    form.AddComponentParameter(162, "Indented", true);
                    form.AddAttribute(163, "ChildContent", (RenderFragment)(box =>
                    {
                        box.OpenComponent<TextField>(164);
                        box.AddComponentParameter(165, "id", IdOf("key-password"));
                        box.AddComponentParameter(166, "Value", _keyPassword);
                        box.AddComponentParameter(167, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.KeyPassword, value, typed => _keyPassword = typed)));
                        box.AddComponentParameter(168, "Password", true);
                        box.AddComponentParameter(169, "Hint", Text["Connection_PasswordHint"].Value);
                        box.AddComponentParameter(170, "Invalid", IsRefused(ConnectionField.KeyPassword));
                        box.AddComponentParameter(171, "Error", ErrorOf(ConnectionField.KeyPassword));
                        box.AddComponentReferenceCapture(172, reference => _keyPasswordField = (TextField)reference);
                        box.CloseComponent();
                    }));
                    form.CloseComponent();
                }
                else if (_identity == ConnectionIdentity.Pkcs12)
                {
                    // The keystore boxes reuse the PEM key password's element id, which is safe
                    // because the two branches are never drawn together.
                    form.OpenComponent<LabelledInput>(173);
                    form.AddComponentParameter(174, "Label", Text["Connection_Keystore"].Value);
                    form.AddComponentParameter(175, "For", IdOf("keystore"));
                    form.AddComponentParameter(176, "Indented", true);
                    form.AddAttribute(177, "ChildContent", (RenderFragment)(box =>
                    {
                        box.OpenComponent<TextField>(178);
                        box.AddComponentParameter(179, "id", IdOf("keystore"));
                        box.AddComponentParameter(180, "Value", _keystore);
                        box.AddComponentParameter(181, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.Keystore, value, typed => _keystore = typed)));
                        box.AddComponentParameter(182, "Monospace", true);
                        box.AddComponentParameter(183, "InlineIcon", "inline/browse");
                        box.AddComponentParameter(184, "InlineIconLabel", Text["Connection_Browse"].Value);
                        box.AddComponentParameter(185, "InlineIconUnavailable", UnavailableInTheDemo);
                        box.AddComponentParameter(186, "OnInlineIcon", EventCallback.Factory.Create(this, () => BrowseAsync(ConnectionField.Keystore, TheKeystoreKinds, picked => _keystore = picked)));
                        box.AddComponentParameter(187, "Invalid", IsRefused(ConnectionField.Keystore));
                        box.AddComponentParameter(188, "Error", ErrorOf(ConnectionField.Keystore));
                        box.AddComponentReferenceCapture(189, reference => _keystoreField = (TextField)reference);
                        box.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<LabelledInput>(191);
                    form.AddComponentParameter(192, "Label", Text["Connection_KeystorePassword"].Value);
                    form.AddComponentParameter(193, "For", IdOf("key-password"));
                    form.AddComponentParameter(194, "Indented", true);
                    form.AddAttribute(195, "ChildContent", (RenderFragment)(box =>
                    {
                        box.OpenComponent<TextField>(196);
                        box.AddComponentParameter(197, "id", IdOf("key-password"));
                        box.AddComponentParameter(198, "Value", _keyPassword);
                        box.AddComponentParameter(199, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.KeyPassword, value, typed => _keyPassword = typed)));
                        box.AddComponentParameter(200, "Password", true);
                        box.AddComponentParameter(201, "Hint", Text["Connection_PasswordHint"].Value);
                        box.AddComponentParameter(202, "Invalid", IsRefused(ConnectionField.KeyPassword));
                        box.AddComponentParameter(203, "Error", ErrorOf(ConnectionField.KeyPassword));
                        box.AddComponentReferenceCapture(204, reference => _keyPasswordField = (TextField)reference);
                        box.CloseComponent();
                    }));
                    form.CloseComponent();
                }
            }

            // The mechanism drop-down appears only for SASL protocols, matching ChooseMechanism's
            // assumption that a SASL protocol is in use.
            if (UsesSasl)
            {
                form.OpenComponent<LabelledInput>(205);
                form.AddComponentParameter(206, "Label", Text["Connection_Mechanism"].Value);
                form.AddComponentParameter(207, "For", IdOf("mechanism"));
                form.AddComponentParameter(208, "LabelId", IdOf("mechanism-label"));
                form.AddAttribute(209, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<Dropdown>(210);
                    box.AddComponentParameter(211, "id", IdOf("mechanism"));
                    box.AddComponentParameter(212, "aria-labelledby", IdOf("mechanism-label"));
                    box.AddComponentParameter(213, "Options", Mechanisms);
                    // The enum's ToString matches the keys Mechanisms builds, so the selected
                    // option follows _mechanism.
                    box.AddComponentParameter(214, "Value", _mechanism.ToString());
                    box.AddComponentParameter(215, "ValueChanged", EventCallback.Factory.Create<string>(this, ChooseMechanism));
                    box.CloseComponent();
                }));
                form.CloseComponent();
            }

            // The branches below cannot overlap, because UsesPassword is true only when none of
            // OAuth, IAM or Kerberos applies.
            if (UsesOAuth)
            {
                form.OpenComponent<LabelledInput>(216);
                form.AddComponentParameter(217, "Label", Text["Connection_TokenEndpoint"].Value);
                form.AddComponentParameter(218, "For", IdOf("token-endpoint"));
                form.AddAttribute(219, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(220);
                    box.AddComponentParameter(221, "id", IdOf("token-endpoint"));
                    box.AddComponentParameter(222, "Value", _tokenEndpoint);
                    box.AddComponentParameter(223, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.TokenEndpoint, value, typed => _tokenEndpoint = typed)));
                    box.AddComponentParameter(224, "Monospace", true);
                    box.AddComponentParameter(225, "Hint", Text["Connection_TokenEndpointHint"].Value);
                    box.AddComponentParameter(226, "Invalid", IsRefused(ConnectionField.TokenEndpoint));
                    box.AddComponentParameter(227, "Error", ErrorOf(ConnectionField.TokenEndpoint));
                    box.AddComponentReferenceCapture(228, reference => _tokenEndpointField = (TextField)reference);
                    box.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<LabelledInput>(230);
                form.AddComponentParameter(231, "Label", Text["Connection_ClientId"].Value);
                form.AddComponentParameter(232, "For", IdOf("client-id"));
                form.AddAttribute(233, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(234);
                    box.AddComponentParameter(235, "id", IdOf("client-id"));
                    box.AddComponentParameter(236, "Value", _clientId);
                    box.AddComponentParameter(237, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.ClientId, value, typed => _clientId = typed)));
                    box.AddComponentParameter(238, "Invalid", IsRefused(ConnectionField.ClientId));
                    box.AddComponentParameter(239, "Error", ErrorOf(ConnectionField.ClientId));
                    box.AddComponentReferenceCapture(240, reference => _clientIdField = (TextField)reference);
                    box.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<LabelledInput>(242);
                form.AddComponentParameter(243, "Label", Text["Connection_ClientSecret"].Value);
                form.AddComponentParameter(244, "For", IdOf("client-secret"));
                form.AddAttribute(245, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(246);
                    box.AddComponentParameter(247, "id", IdOf("client-secret"));
                    box.AddComponentParameter(248, "Value", _clientSecret);
                    box.AddComponentParameter(249, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.ClientSecret, value, typed => _clientSecret = typed)));
                    box.AddComponentParameter(250, "Password", true);
                    box.AddComponentParameter(251, "Hint", Text["Connection_ClientSecretHint"].Value);
                    box.AddComponentParameter(252, "Invalid", IsRefused(ConnectionField.ClientSecret));
                    box.AddComponentParameter(253, "Error", ErrorOf(ConnectionField.ClientSecret));
                    box.AddComponentReferenceCapture(254, reference => _clientSecretField = (TextField)reference);
                    box.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<LabelledInput>(256);
                form.AddComponentParameter(257, "Label", Text["Connection_Scope"].Value);
                form.AddComponentParameter(258, "For", IdOf("scope"));
                form.AddAttribute(259, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(260);
                    box.AddComponentParameter(261, "id", IdOf("scope"));
                    box.AddComponentParameter(262, "Value", _scope);
                    box.AddComponentParameter(263, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.Scope, value, typed => _scope = typed)));
                    box.AddComponentParameter(264, "Invalid", IsRefused(ConnectionField.Scope));
                    box.AddComponentParameter(265, "Error", ErrorOf(ConnectionField.Scope));
                    box.AddComponentReferenceCapture(266, reference => _scopeField = (TextField)reference);
                    box.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<LabelledInput>(268);
                form.AddComponentParameter(269, "Label", Text["Connection_Extensions"].Value);
                form.AddComponentParameter(270, "For", IdOf("extensions"));
                form.AddAttribute(271, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(272);
                    box.AddComponentParameter(273, "id", IdOf("extensions"));
                    box.AddComponentParameter(274, "Value", _extensions);
                    box.AddComponentParameter(275, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.Extensions, value, typed => _extensions = typed)));
                    box.AddComponentParameter(276, "Monospace", true);
                    box.AddComponentParameter(277, "Hint", Text["Connection_ExtensionsHint"].Value);
                    box.AddComponentParameter(278, "Invalid", IsRefused(ConnectionField.Extensions));
                    box.AddComponentParameter(279, "Error", ErrorOf(ConnectionField.Extensions));
                    box.AddComponentReferenceCapture(280, reference => _extensionsField = (TextField)reference);
                    box.CloseComponent();
                }));
                form.CloseComponent();
            }
            else if (UsesAwsIam)
            {
                form.OpenComponent<LabelledInput>(281);
                form.AddComponentParameter(282, "Label", Text["Connection_Region"].Value);
                form.AddComponentParameter(283, "For", IdOf("region"));
                form.AddAttribute(284, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(285);
                    box.AddComponentParameter(286, "id", IdOf("region"));
                    box.AddComponentParameter(287, "Value", _region);
                    box.AddComponentParameter(288, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.Region, value, typed => _region = typed)));
                    box.AddComponentParameter(289, "Monospace", true);
                    box.AddComponentParameter(290, "Invalid", IsRefused(ConnectionField.Region));
                    box.AddComponentParameter(291, "Error", ErrorOf(ConnectionField.Region));
                    box.AddComponentReferenceCapture(292, reference => _regionField = (TextField)reference);
                    box.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<LabelledInput>(294);
                form.AddComponentParameter(295, "Label", Text["Connection_Profile"].Value);
                form.AddComponentParameter(296, "For", IdOf("profile"));
                form.AddAttribute(297, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(298);
                    box.AddComponentParameter(299, "id", IdOf("profile"));
                    box.AddComponentParameter(300, "Value", _profile);
                    // The profile has no refusal of its own, so its box goes through Retype and
                    // carries neither invalid state nor error.
                    box.AddComponentParameter(301, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Retype(value, typed => _profile = typed)));
                    box.AddComponentParameter(302, "Hint", Text["Connection_ProfileHint"].Value);
                    box.CloseComponent();
                }));
                form.CloseComponent();
            }
            else if (UsesKerberos)
            {
                form.OpenComponent<LabelledInput>(303);
                form.AddComponentParameter(304, "Label", Text["Connection_ServiceName"].Value);
                form.AddComponentParameter(305, "For", IdOf("service-name"));
                form.AddAttribute(306, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(307);
                    box.AddComponentParameter(308, "id", IdOf("service-name"));
                    box.AddComponentParameter(309, "Value", _serviceName);
                    box.AddComponentParameter(310, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Retype(value, typed => _serviceName = typed)));
                    box.CloseComponent();
                }));
                form.CloseComponent();

                // Without KerberosByPrincipal only the service name is drawn, and ChosenKerberos
                // sends no principal or keytab.
                if (UsesPrincipal)
                {
                    form.OpenComponent<LabelledInput>(311);
                    form.AddComponentParameter(312, "Label", Text["Connection_Principal"].Value);
                    form.AddComponentParameter(313, "For", IdOf("principal"));
                    form.AddAttribute(314, "ChildContent", (RenderFragment)(box =>
                    {
                        box.OpenComponent<TextField>(315);
                        box.AddComponentParameter(316, "id", IdOf("principal"));
                        box.AddComponentParameter(317, "Value", _principal);
                        box.AddComponentParameter(318, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Retype(value, typed => _principal = typed)));
                        box.AddComponentParameter(319, "Hint", Text["Connection_PrincipalHint"].Value);
                        box.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<LabelledInput>(321);
                    form.AddComponentParameter(322, "Label", Text["Connection_Keytab"].Value);
                    form.AddComponentParameter(323, "For", IdOf("keytab"));
                    form.AddAttribute(324, "ChildContent", (RenderFragment)(box =>
                    {
                        box.OpenComponent<TextField>(325);
                        box.AddComponentParameter(326, "id", IdOf("keytab"));
                        box.AddComponentParameter(327, "Value", _keytab);
                        box.AddComponentParameter(328, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.Keytab, value, typed => _keytab = typed)));
                        box.AddComponentParameter(329, "Monospace", true);
                        box.AddComponentParameter(330, "InlineIcon", "inline/browse");
                        box.AddComponentParameter(331, "InlineIconLabel", Text["Connection_Browse"].Value);
                        box.AddComponentParameter(332, "InlineIconUnavailable", UnavailableInTheDemo);
                        box.AddComponentParameter(333, "OnInlineIcon", EventCallback.Factory.Create(this, () => BrowseAsync(ConnectionField.Keytab, TheKeytabKinds, picked => _keytab = picked)));
                        box.AddComponentParameter(334, "Invalid", IsRefused(ConnectionField.Keytab));
                        box.AddComponentParameter(335, "Error", ErrorOf(ConnectionField.Keytab));
                        box.AddComponentReferenceCapture(336, reference => _keytabField = (TextField)reference);
                        box.CloseComponent();
                    }));
                    form.CloseComponent();
                }
            }
            else if (UsesPassword)
            {
                // The username and password boxes are drawn for PLAIN and both SCRAM mechanisms,
                // the only mechanisms left once OAuth, IAM and Kerberos are excluded.
                form.OpenComponent<LabelledInput>(337);
                form.AddComponentParameter(338, "Label", Text["Connection_Username"].Value);
                form.AddComponentParameter(339, "For", IdOf("username"));
                form.AddAttribute(340, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(341);
                    box.AddComponentParameter(342, "id", IdOf("username"));
                    box.AddComponentParameter(343, "Value", _username);
                    box.AddComponentParameter(344, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.Username, value, typed => _username = typed)));
                    box.AddComponentParameter(345, "Invalid", IsRefused(ConnectionField.Username));
                    box.AddComponentParameter(346, "Error", ErrorOf(ConnectionField.Username));
                    box.AddComponentReferenceCapture(347, reference => _usernameField = (TextField)reference);
                    box.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<LabelledInput>(349);
                form.AddComponentParameter(350, "Label", Text["Connection_Password"].Value);
                form.AddComponentParameter(351, "For", IdOf("password"));
                form.AddAttribute(352, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(353);
                    box.AddComponentParameter(354, "id", IdOf("password"));
                    box.AddComponentParameter(355, "Value", _password);
                    box.AddComponentParameter(356, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.Password, value, typed => _password = typed)));
                    box.AddComponentParameter(357, "Password", true);
                    box.AddComponentParameter(358, "Hint", Text["Connection_PasswordHint"].Value);
                    box.AddComponentParameter(359, "Invalid", IsRefused(ConnectionField.Password));
                    box.AddComponentParameter(360, "Error", ErrorOf(ConnectionField.Password));
                    box.AddComponentReferenceCapture(361, reference => _passwordField = (TextField)reference);
                    box.CloseComponent();
                }));
                form.CloseComponent();
            }

            // Closes the security panel; the SSH panel that follows is drawn whatever the
            // protocol.
            form.CloseElement();

            // The SSH tab.
            form.OpenElement(363, "div");
            form.AddAttribute(364, "id", IdOf(SshTab));
            form.AddAttribute(365, "class", "connection-dialog-form");
            form.AddAttribute(366, "role", "tabpanel");
            form.AddAttribute(367, "hidden", _tab != SshTab);
            form.AddAttribute(368, CssScope);

            form.OpenComponent<LabelledInput>(369);
            form.AddComponentParameter(370, "Label", Text["Connection_Tunnel"].Value);
            form.AddComponentParameter(371, "For", IdOf("tunnel"));
            form.AddComponentParameter(372, "LabelId", IdOf("tunnel-label"));
            form.AddAttribute(373, "ChildContent", (RenderFragment)(box =>
            {
                box.OpenComponent<Dropdown>(374);
                box.AddComponentParameter(375, "id", IdOf("tunnel"));
                box.AddComponentParameter(376, "aria-labelledby", IdOf("tunnel-label"));
                box.AddComponentParameter(377, "Options", Tunnels);
                // Derived from _tunnelled, so the drop-down shows the tunnel choice that the boxes
                // below follow.
                box.AddComponentParameter(378, "Value", _tunnelled ? SshTunnel : NoTunnel);
                box.AddComponentParameter(379, "ValueChanged", EventCallback.Factory.Create<string>(this, ChooseTunnel));
                box.CloseComponent();
            }));
            form.CloseComponent();

            // All SSH boxes are drawn only with the tunnel on; turning it off empties them through
            // ChooseTunnel.
            if (_tunnelled)
            {
                form.OpenComponent<LabelledInput>(380);
                form.AddComponentParameter(381, "Label", Text["Connection_SshHost"].Value);
                form.AddComponentParameter(382, "For", IdOf("ssh-host"));
                form.AddAttribute(383, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(384);
                    box.AddComponentParameter(385, "id", IdOf("ssh-host"));
                    box.AddComponentParameter(386, "Value", _sshHost);
                    box.AddComponentParameter(387, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.SshHost, value, typed => _sshHost = typed)));
                    box.AddComponentParameter(388, "Monospace", true);
                    box.AddComponentParameter(389, "Invalid", IsRefused(ConnectionField.SshHost));
                    box.AddComponentParameter(390, "Error", ErrorOf(ConnectionField.SshHost));
                    box.AddComponentReferenceCapture(391, reference => _sshHostField = (TextField)reference);
                    box.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<LabelledInput>(393);
                form.AddComponentParameter(394, "Label", Text["Connection_SshPort"].Value);
                form.AddComponentParameter(395, "For", IdOf("ssh-port"));
                form.AddAttribute(396, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(397);
                    box.AddComponentParameter(398, "id", IdOf("ssh-port"));
                    // The port box is numeric, but its value is still kept and sent as text.
                    box.AddComponentParameter(399, "Value", _sshPort);
                    box.AddComponentParameter(400, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.SshPort, value, typed => _sshPort = typed)));
                    box.AddComponentParameter(401, "Numeric", true);
                    box.AddComponentParameter(402, "Invalid", IsRefused(ConnectionField.SshPort));
                    box.AddComponentParameter(403, "Error", ErrorOf(ConnectionField.SshPort));
                    box.AddComponentReferenceCapture(404, reference => _sshPortField = (TextField)reference);
                    box.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<LabelledInput>(406);
                form.AddComponentParameter(407, "Label", Text["Connection_SshUsername"].Value);
                form.AddComponentParameter(408, "For", IdOf("ssh-username"));
                form.AddAttribute(409, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<TextField>(410);
                    box.AddComponentParameter(411, "id", IdOf("ssh-username"));
                    box.AddComponentParameter(412, "Value", _sshUsername);
                    box.AddComponentParameter(413, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.SshUsername, value, typed => _sshUsername = typed)));
                    box.AddComponentParameter(414, "Invalid", IsRefused(ConnectionField.SshUsername));
                    box.AddComponentParameter(415, "Error", ErrorOf(ConnectionField.SshUsername));
                    box.AddComponentReferenceCapture(416, reference => _sshUsernameField = (TextField)reference);
                    box.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<LabelledInput>(418);
                form.AddComponentParameter(419, "Label", Text["Connection_SshAuthentication"].Value);
                form.AddComponentParameter(420, "For", IdOf("ssh-authentication"));
                form.AddComponentParameter(421, "LabelId", IdOf("ssh-authentication-label"));
                form.AddAttribute(422, "ChildContent", (RenderFragment)(box =>
                {
                    box.OpenComponent<Dropdown>(423);
                    box.AddComponentParameter(424, "id", IdOf("ssh-authentication"));
                    box.AddComponentParameter(425, "aria-labelledby", IdOf("ssh-authentication-label"));
                    box.AddComponentParameter(426, "Options", SshAuthentications);
                    // The enum's ToString matches the nameof keys in SshAuthentications.
                    box.AddComponentParameter(427, "Value", _sshAuthentication.ToString());
                    box.AddComponentParameter(428, "ValueChanged", EventCallback.Factory.Create<string>(this, ChooseSshAuthentication));
                    box.CloseComponent();
                }));
                form.CloseComponent();

                // Exactly one set of secret boxes is drawn: the key file with its passphrase, or
                // the account password.
                if (UsesSshKey)
                {
                    form.OpenComponent<LabelledInput>(429);
                    form.AddComponentParameter(430, "Label", Text["Connection_SshKey"].Value);
                    form.AddComponentParameter(431, "For", IdOf("ssh-key"));
                    form.AddComponentParameter(432, "Indented", true);
                    form.AddAttribute(433, "ChildContent", (RenderFragment)(box =>
                    {
                        box.OpenComponent<TextField>(434);
                        box.AddComponentParameter(435, "id", IdOf("ssh-key"));
                        box.AddComponentParameter(436, "Value", _sshKey);
                        box.AddComponentParameter(437, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.SshKey, value, typed => _sshKey = typed)));
                        box.AddComponentParameter(438, "Monospace", true);
                        box.AddComponentParameter(439, "InlineIcon", "inline/browse");
                        box.AddComponentParameter(440, "InlineIconLabel", Text["Connection_Browse"].Value);
                        box.AddComponentParameter(441, "InlineIconUnavailable", UnavailableInTheDemo);
                        // The SSH key picker offers any file, unlike the other browse buttons,
                        // which filter by extension.
                        box.AddComponentParameter(442, "OnInlineIcon", EventCallback.Factory.Create(this, () => BrowseAsync(ConnectionField.SshKey, [FileKind.Any], picked => _sshKey = picked)));
                        box.AddComponentParameter(443, "Invalid", IsRefused(ConnectionField.SshKey));
                        box.AddComponentParameter(444, "Error", ErrorOf(ConnectionField.SshKey));
                        box.AddComponentReferenceCapture(445, reference => _sshKeyField = (TextField)reference);
                        box.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<LabelledInput>(447);
                    form.AddComponentParameter(448, "Label", Text["Connection_SshPassphrase"].Value);
                    form.AddComponentParameter(449, "For", IdOf("ssh-passphrase"));
                    form.AddComponentParameter(450, "Indented", true);
                    form.AddAttribute(451, "ChildContent", (RenderFragment)(box =>
                    {
                        box.OpenComponent<TextField>(452);
                        box.AddComponentParameter(453, "id", IdOf("ssh-passphrase"));
                        box.AddComponentParameter(454, "Value", _sshPassphrase);
                        // The passphrase goes through Retype and shows no refusal, since the
                        // backend has no reason for it.
                        box.AddComponentParameter(455, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Retype(value, typed => _sshPassphrase = typed)));
                        box.AddComponentParameter(456, "Password", true);
                        box.AddComponentParameter(457, "Hint", Text["Connection_PasswordHint"].Value);
                        box.AddComponentReferenceCapture(458, reference => _sshPassphraseField = (TextField)reference);
                        box.CloseComponent();
                    }));
                    form.CloseComponent();
                }
                else
                {
                    form.OpenComponent<LabelledInput>(459);
                    form.AddComponentParameter(460, "Label", Text["Connection_SshPassword"].Value);
                    form.AddComponentParameter(461, "For", IdOf("ssh-password"));
                    form.AddComponentParameter(462, "Indented", true);
                    form.AddAttribute(463, "ChildContent", (RenderFragment)(box =>
                    {
                        box.OpenComponent<TextField>(464);
                        box.AddComponentParameter(465, "id", IdOf("ssh-password"));
                        box.AddComponentParameter(466, "Value", _sshPassword);
                        box.AddComponentParameter(467, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(ConnectionField.SshPassword, value, typed => _sshPassword = typed)));
                        box.AddComponentParameter(468, "Password", true);
                        box.AddComponentParameter(469, "Hint", Text["Connection_PasswordHint"].Value);
                        box.AddComponentParameter(470, "Invalid", IsRefused(ConnectionField.SshPassword));
                        box.AddComponentParameter(471, "Error", ErrorOf(ConnectionField.SshPassword));
                        box.AddComponentReferenceCapture(472, reference => _sshPasswordField = (TextField)reference);
                        box.CloseComponent();
                    }));
                    form.CloseComponent();
                }
            }

            form.CloseElement();
        }));
        // Test sits in the footer apart from Save, so a test never saves and never closes the
        // dialog.
        builder.AddAttribute(473, "FooterStart", (RenderFragment)(footer =>
        {
            footer.OpenComponent<Button>(474);
            // Only the running test disables this button; saving does not.
            footer.AddComponentParameter(475, "Disabled", _testing);
            footer.AddComponentParameter(476, "OnClick", EventCallback.Factory.Create(this, TestAsync));
            footer.AddAttribute(477, "ChildContent", (RenderFragment)(label => label.AddContent(478, Text["Connection_Test"].Value)));
            footer.CloseComponent();

            // While testing, only the loader follows the button, and neither an old success nor an
            // old error is drawn.
            if (_testing)
            {
                footer.OpenComponent<Loader>(479);
                footer.CloseComponent();
                return;
            }

            // A cluster answer counts its brokers: exactly one uses the singular sentence, and any
            // other count, zero included, is passed into the plural sentence, for example 3.
            if (_tested?.Cluster is { } cluster)
            {
                footer.OpenElement(480, "span");
                footer.AddAttribute(481, "class", "connection-test-result");
                footer.AddAttribute(482, "role", "status");
                footer.AddAttribute(483, CssScope);
                footer.OpenComponent<Icon>(484);
                footer.AddComponentParameter(485, "Name", "status/success");
                footer.CloseComponent();
                footer.OpenComponent<Hint>(487);
                footer.AddAttribute(488, "ChildContent", (RenderFragment)(hint => hint.AddContent(489, cluster.Brokers.Count == 1
                    ? Text["Connection_TestConnectedOne"].Value
                    : Text["Connection_TestConnectedMany", cluster.Brokers.Count].Value)));
                footer.CloseComponent();
                footer.CloseElement();
                return;
            }

            // An error that named no field, such as an unreachable broker, is drawn by
            // RefusalMessage inside an alert.
            if (_tested?.Refusal is { } refusal)
            {
                footer.OpenElement(490, "span");
                footer.AddAttribute(491, "class", "connection-test-result connection-test-error");
                footer.AddAttribute(492, "role", "alert");
                footer.AddAttribute(493, CssScope);
                footer.OpenComponent<Icon>(494);
                footer.AddComponentParameter(495, "Name", "status/error");
                footer.CloseComponent();
                footer.OpenComponent<Hint>(497);
                footer.AddAttribute(498, "ChildContent", (RenderFragment)(hint =>
                {
                    hint.OpenComponent<RefusalMessage>(499);
                    hint.AddComponentParameter(500, "Refusal", refusal);
                    hint.CloseComponent();
                }));
                footer.CloseComponent();
                footer.CloseElement();
            }
        }));
        // Cancel hands straight to the parent's OnCancel; nothing in the dialog is cleared or
        // saved.
        builder.AddAttribute(501, "Buttons", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<Button>(502);
            buttons.AddComponentParameter(503, "OnClick", EventCallback.Factory.Create(this, OnCancel));
            buttons.AddAttribute(504, "ChildContent", (RenderFragment)(label => label.AddContent(505, Text["Connection_Cancel"].Value)));
            buttons.CloseComponent();

            buttons.OpenComponent<Button>(507);
            buttons.AddComponentParameter(508, "Variant", ButtonVariant.Primary);
            // A submit button, so pressing it or submitting the form reaches SaveAsync through the
            // Dialog's OnSubmit; it is disabled while a save is pending.
            buttons.AddComponentParameter(509, "Submit", true);
            buttons.AddComponentParameter(510, "Disabled", _saving);
            buttons.AddAttribute(511, "ChildContent", (RenderFragment)(label => label.AddContent(512, Text["Connection_Save"].Value)));
            buttons.CloseComponent();
        }));
        // The host key question is drawn after the Dialog closes, outside its content, and only
        // while _askedKey holds a key.
        builder.CloseComponent();

        // Trusting goes to TrustAsync, which stores the fingerprint and tests again; cancelling
        // goes to KeepUntrusted, which only closes the question.
        if (_askedKey is { } asked)
        {
            builder.OpenComponent<HostKeyQuestion>(513);
            builder.AddComponentParameter(514, "HostKey", asked);
            builder.AddComponentParameter(515, "OnTrust", EventCallback.Factory.Create<HostKeyView>(this, TrustAsync));
            builder.AddComponentParameter(516, "OnCancel", EventCallback.Factory.Create(this, KeepUntrusted));
            builder.CloseComponent();
        }
    }
}
