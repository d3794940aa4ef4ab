/*
 * Connection secret kinds and identity colors; Password and Amber, as the first members, are the
 * zero values and the defaults.
 */
namespace BriroTor.Domain.Connections;

public enum ConnectionSecret
{
    Password,
    KeyPassword,
    ClientSecret,
    SshPassword,
    SshKeyPassphrase
}

public enum IdentityColor
{
    Amber,
    Rust,
    Olive,
    Grass,
    Ocean,
    Sky,
    Cobalt,
    Violet,
    Plum
}
