namespace BriroTor.Contracts.Connections;

/// <summary>
/// Nothing here requires the client certificate and client key to be set together.
/// </summary>
public sealed record ConnectionTls
{
    public string CaFile { get; init; }

    public ConnectionIdentity Identity { get; init; }

    public string ClientCertificate { get; init; }

    public string ClientKey { get; init; }

    /// <summary>The JKS truststore. This file travels inside the archive as well.</summary>
    public string Keystore { get; init; }
}
