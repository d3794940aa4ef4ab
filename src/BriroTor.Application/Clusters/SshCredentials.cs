/*
 * Holds an optional SSH password and key passphrase; ToString shows only whether each one is
 * given, never its value.
 */
namespace BriroTor.Application.Clusters;

public sealed record SshCredentials
{
    public string? Password { get; init; }

    public string? KeyPassphrase { get; init; }

    public override string ToString()
    {
        return $"SshCredentials {{ Password = {(Password is null ? "none" : "given")}, KeyPassphrase = {(KeyPassphrase is null ? "none" : "given")} }}";
    }
}
