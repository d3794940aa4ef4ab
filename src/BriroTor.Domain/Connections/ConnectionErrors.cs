using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Connections;

/// <summary>Holds the names of the fields of the settings of a connection and the codes of the problems a connection can carry.</summary>
public static class ConnectionErrors
{
    /// <summary>The name of the field of the name of a connection.</summary>
    public const string NameField = "name";

    /// <summary>The name of the field of the servers of bootstrap of a connection.</summary>
    public const string ServersField = "servers";

    /// <summary>The name of the field of the mechanism of SASL of a connection.</summary>
    public const string MechanismField = "mechanism";

    /// <summary>The name of the field of the user of a connection.</summary>
    public const string UsernameField = "username";

    /// <summary>The name of the field of the password of a connection.</summary>
    public const string PasswordField = "password";

    /// <summary>The name of the field of the folder of a connection.</summary>
    public const string FolderField = "folder";

    /// <summary>The name of the field of the file of PEM of the authority room.</summary>
    public const string CaFileField = "caFile";

    /// <summary>The name of the field of the certificate room of PEM.</summary>
    public const string ClientCertificateField = "clientCertificate";

    /// <summary>The name of the field of the key room of PEM.</summary>
    public const string ClientKeyField = "clientKey";

    /// <summary>The name of the field of the password of the key of a connection.</summary>
    public const string KeyPasswordField = "keyPassword";

    /// <summary>The name of the field of the keystore of PKCS#12 of a connection.</summary>
    public const string KeystoreField = "keystore";

    /// <summary>The name of the field of the endpoint of the token of a connection.</summary>
    public const string TokenEndpointField = "tokenEndpoint";

    /// <summary>The name of the field of the id of the client of a connection.</summary>
    public const string ClientIdField = "clientId";

    /// <summary>The name of the field of the secret of the client of a connection.</summary>
    public const string ClientSecretField = "clientSecret";

    /// <summary>The name of the field of the extensions of a connection.</summary>
    public const string ExtensionsField = "extensions";

    /// <summary>The name of the field of the region of a connection.</summary>
    public const string RegionField = "region";

    /// <summary>The name of the field of the keytab of a connection.</summary>
    public const string KeytabField = "keytab";

    /// <summary>The name of the field of the protocol of a connection.</summary>
    public const string ProtocolField = "protocol";

    /// <summary>The name of the field of the host of the SSH of a connection.</summary>
    public const string SshHostField = "sshHost";

    /// <summary>The name of the field of the port of the SSH of a connection.</summary>
    public const string SshPortField = "sshPort";

    /// <summary>The name of the field of the user of the SSH of a connection.</summary>
    public const string SshUsernameField = "sshUsername";

    /// <summary>The name of the field of the password of the SSH of a connection.</summary>
    public const string SshPasswordField = "sshPassword";

    /// <summary>The name of the field of the key of the SSH of a connection.</summary>
    public const string SshKeyField = "sshKey";

    /// <summary>Gets the code of a connection whose host of SSH is empty (<c>garvotec.connections.ssh_host_required</c>) for the translator.</summary>
    public const string SshHostRequiredCode = "garvotec.connections.ssh_host_required";

    /// <summary>Gets the code of a connection whose port of SSH is outside of 1-65535 (<c>garvotec.connections.ssh_port_out_of_range</c>) for the translator.</summary>
    public const string SshPortOutOfRangeCode = "garvotec.connections.ssh_port_out_of_range";

    /// <summary>Gets the code of a connection whose user of SSH is empty (<c>garvotec.connections.ssh_username_required</c>) for the translator.</summary>
    public const string SshUsernameRequiredCode = "garvotec.connections.ssh_username_required";

    /// <summary>Gets the code of a connection of a tunnel of SSH by password without a password (<c>garvotec.connections.ssh_password_required</c>) for the translator.</summary>
    public const string SshPasswordRequiredCode = "garvotec.connections.ssh_password_required";

    /// <summary>Gets the code of a connection of a tunnel of SSH by private key without the path of its key (<c>garvotec.connections.ssh_key_required</c>) for the translator.</summary>
    public const string SshKeyRequiredCode = "garvotec.connections.ssh_key_required";

    /// <summary>Gets the code of a connection of a tunnel whose protocol ciphers the way twice (<c>garvotec.connections.tunnel_needs_plaintext</c>) for the translator.</summary>
    public const string TunnelNeedsPlaintextCode = "garvotec.connections.tunnel_needs_plaintext";

    /// <summary>Gets the code of a connection with a keytab of the authentication of Kerberos whose principal is unknown (<c>garvotec.connections.keytab_needs_principal</c>) for the translator.</summary>
    public const string KeytabNeedsPrincipalCode = "garvotec.connections.keytab_needs_principal";

    /// <summary>Gets the code of a connection of the mechanism AWS_MSK_IAM whose region is unknown (<c>garvotec.connections.region_required</c>) for the translator.</summary>
    public const string RegionRequiredCode = "garvotec.connections.region_required";

    /// <summary>Gets the code of a connection whose region is not of the shape of a region (<c>garvotec.connections.region_invalid</c>) for the translator.</summary>
    public const string RegionInvalidCode = "garvotec.connections.region_invalid";

    /// <summary>Gets the code of a connection that carries the mechanism AWS_MSK_IAM without speaking over SASL_SSL (<c>garvotec.connections.mechanism_needs_sasl_ssl</c>) for the translator.</summary>
    public const string MechanismNeedsSaslSslCode = "garvotec.connections.mechanism_needs_sasl_ssl";

    /// <summary>Gets the code of a connection of OAUTHBEARER whose endpoint of the token is unknown (<c>garvotec.connections.token_endpoint_required</c>) for the translator.</summary>
    public const string TokenEndpointRequiredCode = "garvotec.connections.token_endpoint_required";

    /// <summary>Gets the code of a connection whose endpoint of the token is not of the shape of an endpoint of the token (<c>garvotec.connections.token_endpoint_invalid</c>) for the translator.</summary>
    public const string TokenEndpointInvalidCode = "garvotec.connections.token_endpoint_invalid";

    /// <summary>Gets the code of a connection of OAUTHBEARER whose id of the client is unknown (<c>garvotec.connections.client_id_required</c>) for the translator.</summary>
    public const string ClientIdRequiredCode = "garvotec.connections.client_id_required";

    /// <summary>Gets the code of a connection of OAUTHBEARER whose secret of the client is unknown (<c>garvotec.connections.client_secret_required</c>) for the translator.</summary>
    public const string ClientSecretRequiredCode = "garvotec.connections.client_secret_required";

    /// <summary>Gets the code of a connection whose extensions are not of the shape of the extensions (<c>garvotec.connections.extensions_invalid</c>) for the translator.</summary>
    public const string ExtensionsInvalidCode = "garvotec.connections.extensions_invalid";

    /// <summary>Gets the code of a connection that carries a user without his mechanism taking the user (<c>garvotec.connections.username_not_accepted</c>) for the translator.</summary>
    public const string UsernameNotAcceptedCode = "garvotec.connections.username_not_accepted";

    /// <summary>Gets the code of a connection of the authority by a file without the path of the file (<c>garvotec.connections.ca_file_required</c>) for the translator.</summary>
    public const string CaFileRequiredCode = "garvotec.connections.ca_file_required";

    /// <summary>Gets the code of a connection of a certificate of the client without the path of the certificate (<c>garvotec.connections.client_certificate_required</c>) for the translator.</summary>
    public const string ClientCertificateRequiredCode = "garvotec.connections.client_certificate_required";

    /// <summary>Gets the code of a connection of a certificate of the client without the path of the key (<c>garvotec.connections.client_key_required</c>) for the translator.</summary>
    public const string ClientKeyRequiredCode = "garvotec.connections.client_key_required";

    /// <summary>Gets the code of a connection of a keystore of the client without the path of the file (<c>garvotec.connections.keystore_required</c>) for the translator.</summary>
    public const string KeystoreRequiredCode = "garvotec.connections.keystore_required";

    /// <summary>Gets the code of a connection that carries the password of the key of the client without the certificate that it opens (<c>garvotec.connections.key_password_not_accepted</c>) for the translator.</summary>
    public const string KeyPasswordNotAcceptedCode = "garvotec.connections.key_password_not_accepted";

    /// <summary>Gets the code of a connection whose name is empty (<c>garvotec.connections.name_required</c>) for the translator.</summary>
    public const string NameRequiredCode = "garvotec.connections.name_required";

    /// <summary>Gets the code of a connection whose name has more than 100 characters (<c>garvotec.connections.name_too_long</c>) for the translator.</summary>
    public const string NameTooLongCode = "garvotec.connections.name_too_long";

    /// <summary>Gets the code of a connection of a name already given in the catalogue (<c>garvotec.connections.name_taken</c>) for the translator.</summary>
    public const string NameTakenCode = "garvotec.connections.name_taken";

    /// <summary>Gets the code of a connection without any server of bootstrap (<c>garvotec.connections.servers_required</c>) for the translator.</summary>
    public const string ServersRequiredCode = "garvotec.connections.servers_required";

    /// <summary>Gets the code of a connection with more than 20 servers of bootstrap (<c>garvotec.connections.too_many_servers</c>) for the translator.</summary>
    public const string TooManyServersCode = "garvotec.connections.too_many_servers";

    /// <summary>Gets the code of a connection whose port is outside of 1-65535 (<c>garvotec.connections.port_out_of_range</c>) for the translator.</summary>
    public const string PortOutOfRangeCode = "garvotec.connections.port_out_of_range";

    /// <summary>Gets the code of a connection whose server does not hold a host of the shape host:port (<c>garvotec.connections.host_invalid</c>) for the translator.</summary>
    public const string HostInvalidCode = "garvotec.connections.host_invalid";

    /// <summary>Gets the code of a connection of a protocol of SASL without its mechanism (<c>garvotec.connections.mechanism_required</c>) for the translator.</summary>
    public const string MechanismRequiredCode = "garvotec.connections.mechanism_required";

    /// <summary>Gets the code of a connection of a protocol of SASL without its user (<c>garvotec.connections.username_required</c>) for the translator.</summary>
    public const string UsernameRequiredCode = "garvotec.connections.username_required";

    /// <summary>Gets the code of a connection whose user has more than 255 characters (<c>garvotec.connections.username_too_long</c>) for the translator.</summary>
    public const string UsernameTooLongCode = "garvotec.connections.username_too_long";

    /// <summary>Gets the code of a connection of a protocol of SASL without its password (<c>garvotec.connections.password_required</c>) for the translator.</summary>
    public const string PasswordRequiredCode = "garvotec.connections.password_required";

    /// <summary>Gets the code of a connection of a protocol without SASL that carries a password (<c>garvotec.connections.password_not_accepted</c>) for the translator.</summary>
    public const string PasswordNotAcceptedCode = "garvotec.connections.password_not_accepted";

    /// <summary>Gets the code of a connection whose folder is empty (<c>garvotec.connections.folder_required</c>) for the translator.</summary>
    public const string FolderRequiredCode = "garvotec.connections.folder_required";

    /// <summary>Gets the code of a connection whose folder has more than 60 characters (<c>garvotec.connections.folder_too_long</c>) for the translator.</summary>
    public const string FolderTooLongCode = "garvotec.connections.folder_too_long";

    /// <summary>Gets the code of a connection whose folder holds a slash (<c>garvotec.connections.folder_has_slash</c>) for the translator.</summary>
    public const string FolderHasSlashCode = "garvotec.connections.folder_has_slash";

    /// <summary>Gets the code of a connection of a folder already given in the catalogue (<c>garvotec.connections.folder_taken</c>) for the translator.</summary>
    public const string FolderTakenCode = "garvotec.connections.folder_taken";

    /// <summary>Returns the problem of a connection whose name is empty.</summary>
    public static Error NameRequired() => On(NameField, NameRequiredCode, "The name of a connection is required.");

    /// <summary>Returns the problem of a connection whose name has more than 100 characters.</summary>
    public static Error NameTooLong() => On(NameField, NameTooLongCode, "The name of a connection has at most 100 characters.");

    /// <summary>Returns the problem of a connection of a name already given in the catalogue.</summary>
    public static Error NameTaken() => On(NameField, NameTakenCode, "Another saved connection already has this name.");

    /// <summary>Returns the problem of a connection without any server of bootstrap.</summary>
    public static Error ServersRequired() => On(ServersField, ServersRequiredCode, "At least one server of bootstrap is required.");

    /// <summary>Returns the problem of a connection with more than 20 servers of bootstrap.</summary>
    public static Error TooManyServers() => On(ServersField, TooManyServersCode, "A connection has at most 20 servers of bootstrap.");

    /// <summary>Returns the problem of a connection whose port is outside of 1-65535.</summary>
    public static Error PortOutOfRange() => On(ServersField, PortOutOfRangeCode, "A port is a number from 1 to 65535.");

    /// <summary>Returns the problem of a connection whose server does not hold a host of the shape host:port.</summary>
    public static Error HostInvalid() => On(ServersField, HostInvalidCode, "A server is host:port or [ipv6]:port, with a host free of spaces and of '/'.");

    /// <summary>Returns the problem of a connection of a protocol of SASL without its mechanism.</summary>
    public static Error MechanismRequired() => On(MechanismField, MechanismRequiredCode, "A protocol of SASL needs its mechanism.");

    /// <summary>Returns the problem of a connection of a protocol of SASL without its user.</summary>
    public static Error UsernameRequired() => On(UsernameField, UsernameRequiredCode, "A protocol of SASL needs a user.");

    /// <summary>Returns the problem of a connection whose user has more than 255 characters.</summary>
    public static Error UsernameTooLong() => On(UsernameField, UsernameTooLongCode, "A user has at most 255 characters.");

    /// <summary>Returns the problem of a connection of a protocol of SASL without its password.</summary>
    public static Error PasswordRequired() => On(PasswordField, PasswordRequiredCode, "A protocol of SASL needs a password.");

    /// <summary>Returns the problem of a connection of a protocol without SASL that carries a password.</summary>
    public static Error PasswordNotAccepted() => On(PasswordField, PasswordNotAcceptedCode, "A protocol without SASL takes no password.");

    /// <summary>Returns the problem of a connection whose folder is empty.</summary>
    public static Error FolderRequired() => On(FolderField, FolderRequiredCode, "The name of a folder is required.");

    /// <summary>Returns the problem of a connection whose folder has more than 60 characters.</summary>
    public static Error FolderTooLong() => On(FolderField, FolderTooLongCode, "The name of a folder has at most 60 characters.");

    /// <summary>Returns the problem of a connection whose folder holds a slash.</summary>
    public static Error FolderHasSlash() => On(FolderField, FolderHasSlashCode, "The name of a folder holds no '/'.");

    /// <summary>Returns the problem of a connection of a folder already given in the catalogue.</summary>
    public static Error FolderTaken() => On(FolderField, FolderTakenCode, "Another folder already has this name.");

    /// <summary>Returns the problem of a connection of an authority by the path of a file without this path.</summary>
    public static Error CaFileRequired() => On(CaFileField, CaFileRequiredCode, "An authority of a file needs the path of its file of PEM.");

    /// <summary>Returns the problem of a connection of a certificate of the client without the path of the certificate.</summary>
    public static Error ClientCertificateRequired() => On(ClientCertificateField, ClientCertificateRequiredCode, "A certificate of PEM needs the path of the certificate.");

    /// <summary>Returns the problem of a connection of a certificate of the client without the path of its key.</summary>
    public static Error ClientKeyRequired() => On(ClientKeyField, ClientKeyRequiredCode, "A certificate of PEM needs the path of its key.");

    /// <summary>Returns the problem of a connection of a keystore of the client without the path of its file.</summary>
    public static Error KeystoreRequired() => On(KeystoreField, KeystoreRequiredCode, "A keystore of PKCS#12 needs the path of its file.");

    /// <summary>Returns the problem of a connection of a password of the key without the certificate that it opens.</summary>
    public static Error KeyPasswordNotAccepted() => On(KeyPasswordField, KeyPasswordNotAcceptedCode, "A password of the key needs a certificate of the client to open.");

    /// <summary>Returns the problem of a connection of OAUTHBEARER without its endpoint of the token.</summary>
    public static Error TokenEndpointRequired() => On(TokenEndpointField, TokenEndpointRequiredCode, "OAUTHBEARER needs the endpoint of the token.");

    /// <summary>Returns the problem of a connection whose endpoint of the token is not an endpoint of the token.</summary>
    public static Error TokenEndpointInvalid() => On(TokenEndpointField, TokenEndpointInvalidCode, "The endpoint of the token is an address of https, or of http on localhost.");

    /// <summary>Returns the problem of a connection of OAUTHBEARER without its id of the client.</summary>
    public static Error ClientIdRequired() => On(ClientIdField, ClientIdRequiredCode, "OAUTHBEARER needs the id of the client.");

    /// <summary>Returns the problem of a connection of OAUTHBEARER without its secret of the client.</summary>
    public static Error ClientSecretRequired() => On(ClientSecretField, ClientSecretRequiredCode, "OAUTHBEARER needs the secret of the client.");

    /// <summary>Returns the problem of a connection whose extensions are not of the shape of the extensions.</summary>
    public static Error ExtensionsInvalid() => On(ExtensionsField, ExtensionsInvalidCode, "The extensions are key=value separated by commas, each key of letters and not 'auth'.");

    /// <summary>Returns the problem of a connection of a mechanism that takes no user yet carries one.</summary>
    public static Error UsernameNotAccepted() => On(UsernameField, UsernameNotAcceptedCode, "The mechanism takes no user.");

    /// <summary>Returns the problem of a connection of AWS_MSK_IAM without its region.</summary>
    public static Error RegionRequired() => On(RegionField, RegionRequiredCode, "AWS MSK IAM needs the region of the cluster.");

    /// <summary>Returns the problem of a connection whose region is not of the shape of a region.</summary>
    public static Error RegionInvalid() => On(RegionField, RegionInvalidCode, "The region is written as its code, such as us-east-1.");

    /// <summary>Returns the problem of a connection of AWS_MSK_IAM that does not speak over SASL_SSL.</summary>
    public static Error MechanismNeedsSaslSsl() => On(MechanismField, MechanismNeedsSaslSslCode, "AWS MSK IAM is spoken over SASL_SSL only.");

    /// <summary>Returns the problem of a connection with a keytab without its principal.</summary>
    public static Error KeytabNeedsPrincipal() => On(KeytabField, KeytabNeedsPrincipalCode, "A keytab needs the principal its ticket is got for.");

    /// <summary>Returns the problem of a connection of a tunnel of SSH without its host.</summary>
    public static Error SshHostRequired() => On(SshHostField, SshHostRequiredCode, "A tunnel of SSH needs its host.");

    /// <summary>Returns the problem of a connection of a tunnel of SSH whose port is outside of 1-65535.</summary>
    public static Error SshPortOutOfRange() => On(SshPortField, SshPortOutOfRangeCode, "The port of SSH is a number from 1 to 65535.");

    /// <summary>Returns the problem of a connection of a tunnel of SSH without its user.</summary>
    public static Error SshUsernameRequired() => On(SshUsernameField, SshUsernameRequiredCode, "A tunnel of SSH needs its user.");

    /// <summary>Returns the problem of a connection of a tunnel of SSH by password without a password.</summary>
    public static Error SshPasswordRequired() => On(SshPasswordField, SshPasswordRequiredCode, "A tunnel of SSH by password needs the password.");

    /// <summary>Returns the problem of a connection of a tunnel of SSH by private key without the path of its key.</summary>
    public static Error SshKeyRequired() => On(SshKeyField, SshKeyRequiredCode, "A tunnel of SSH by private key needs the path of the key.");

    /// <summary>Returns the problem of a connection of a tunnel whose protocol ciphers the way twice.</summary>
    public static Error TunnelNeedsPlaintext() => On(ProtocolField, TunnelNeedsPlaintextCode, "Through a tunnel of SSH, use PLAINTEXT or SASL_PLAINTEXT: SSH already ciphers the way.");

    /// <summary>
    /// Every problem names exactly one field in Subjects, and the Code is what the translator keys
    /// on. Several problems share a field, so they land on the same input. ServersField is shared
    /// by ServersRequired, TooManyServers, PortOutOfRange and HostInvalid. UsernameField is shared
    /// by UsernameRequired, UsernameTooLong and UsernameNotAccepted. MechanismField is shared by
    /// MechanismRequired and MechanismNeedsSaslSsl, and PasswordField by PasswordRequired and
    /// PasswordNotAccepted. Changing the text of a field constant changes the subject of every
    /// problem built on it. Changing a code constant changes the key the translator sees. The
    /// limits in the messages are plain text, such as 100 characters for a name, 20 servers, 255
    /// for a user, 60 for a folder and ports from 1 to 65535. Nothing in this class checks them, so
    /// a changed limit needs its message and summary changed to match. Each factory builds a new
    /// Error on every call.
    /// </summary>
    private static Error On(string field, string code, string message) => new()
    {
        Code = code,
        Message = message,
        Subjects = [field],
    };
}
