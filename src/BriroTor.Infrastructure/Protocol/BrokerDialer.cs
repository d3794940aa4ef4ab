using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>
/// Opens the socket to a broker and, where the cluster asks for it, the TLS session over it.
/// </summary>
internal static class BrokerDialer
{
    public static async Task<Stream> OpenAsync(BrokerEndpoint endpoint, ClusterAccess access, CancellationToken cancellationToken)
    {
        var tls = access.Security.Tls;
        // Checked up front so that a missing file is reported by name before a socket is opened.
        if (tls?.Files.FirstOrDefault(file => !File.Exists(file)) is { } missing)
        {
            throw new ProtocolRefusal(ClusterErrors.TlsFileMissing(missing));
        }

        // NoDelay because requests are small and each waits for its answer, so Nagle's delay would
        // only add latency.
        var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
        Stream stream;
        try
        {
            await socket.ConnectAsync(endpoint.Host, endpoint.Port, cancellationToken).ConfigureAwait(false);
            // The stream owns the socket from here, so later failures dispose the stream alone.
            stream = new NetworkStream(socket, ownsSocket: true);
        }
        catch (SocketException caught)
        {
            socket.Dispose();
            // The exception's own message, without its native code, because the line is what the administrator sees.
            throw new ProtocolRefusal(ClusterErrors.Unreachable($"{endpoint}: {caught.Message}"));
        }
        catch
        {
            socket.Dispose();
            throw;
        }

        if (tls is null)
        {
            return stream;
        }
        try
        {
            return await SecuredAsync(stream, endpoint, tls, access.KeyPassword, cancellationToken).ConfigureAwait(false);
        }
        catch
        {
            await stream.DisposeAsync().ConfigureAwait(false);
            throw;
        }
    }

    private static async Task<Stream> SecuredAsync(Stream stream, BrokerEndpoint endpoint, TlsSettings tls, string? keyPassword, CancellationToken cancellationToken)
    {
        var authorities = default(X509Certificate2Collection);
        X509Certificate2? certificate = null;
        try
        {
            if (tls.CaFile is { } authoritiesFile)
            {
                authorities = [];
                authorities.ImportFromPemFile(authoritiesFile);
            }

            certificate = CertificateOf(tls.Identity, keyPassword);
        }
        catch (System.Security.Cryptography.CryptographicException caught)
        {
            // A failure partway through loading can leave authorities already imported, which are
            // released here.
            Dispose(authorities, certificate);
            // Their own wording, because a wrong password and a corrupt key are the causes they have to fix.
            throw new ProtocolRefusal(ClusterErrors.TlsFailed(caught.Message));
        }

        // Closing the secured stream closes the network stream under it.
        var secured = new SslStream(stream, leaveInnerStreamOpen: false);
        try
        {
            await secured.AuthenticateAsClientAsync(
                new SslClientAuthenticationOptions
                {
                    TargetHost = endpoint.Host,
                    // Most brokers never serve a revocation list, and a handshake that died on one outage would refuse to
                    // connect to a broker that was otherwise fine.
                    CertificateRevocationCheckMode = X509RevocationMode.NoCheck,
                    ClientCertificateContext = certificate is null ? null : SslStreamCertificateContext.Create(certificate, null),
                    // The callback is the only thing trusting exactly these authorities, so a broker signed by the system's
                    // root but not by this cluster is still refused.
                    RemoteCertificateValidationCallback = (_, presented, _, errors) => Trusted(presented, errors, authorities)
                },
                cancellationToken).ConfigureAwait(false);
            return secured;
        }
        catch (AuthenticationException caught)
        {
            await secured.DisposeAsync().ConfigureAwait(false);
            var below = caught.InnerException is { } inner ? $" {inner.Message}" : "";
            throw new ProtocolRefusal(ClusterErrors.TlsFailed($"{caught.Message}{below}"));
        }
        catch (IOException caught)
        {
            // An authority the broker trusts and this machine does not is reported by the broker dropping the connection
            // before the callback ever sees a certificate.
            await secured.DisposeAsync().ConfigureAwait(false);
            throw new ProtocolRefusal(ClusterErrors.TlsFailed(caught.Message));
        }
        catch
        {
            await secured.DisposeAsync().ConfigureAwait(false);
            throw;
        }
        finally
        {
            // The authorities are needed only by the callback during the handshake; the client
            // certificate is left alone because the context built from it is still used on the
            // open stream.
            Dispose(authorities, null);
        }
    }

    private static bool Trusted(X509Certificate? presented, SslPolicyErrors errors, X509Certificate2Collection? authorities)
    {
        // Without a configured authority the platform's own verdict stands.
        if (authorities is null || presented is null)
        {
            return errors == SslPolicyErrors.None;
        }
        // A name mismatch or no certificate is refused even under a custom authority; an untrusted
        // chain alone is judged again below.
        if ((errors & (SslPolicyErrors.RemoteCertificateNotAvailable | SslPolicyErrors.RemoteCertificateNameMismatch)) != 0)
        {
            return false;
        }
        using var chain = new X509Chain();
        chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
        chain.ChainPolicy.CustomTrustStore.AddRange(authorities);
        // Loaded as a fresh certificate so it can be disposed here without touching the one the
        // stream holds.
        using var certificate = X509CertificateLoader.LoadCertificate(presented.GetRawCertData());
        return chain.Build(certificate);
    }

    private static X509Certificate2? CertificateOf(ClientIdentity? identity, string? password)
    {
        switch (identity)
        {
            case PemClientIdentity pem:
                // Exported only because a private key unlocked with X509Certificate2.CreateFromEncryptedPemFile drops out at
                // the first handshake signature on Windows.
                using (var unlocked = pem.KeyHasPassword
                    ? X509Certificate2.CreateFromEncryptedPemFile(pem.CertificateFile, password ?? string.Empty, pem.KeyFile)
                    : X509Certificate2.CreateFromPemFile(pem.CertificateFile, pem.KeyFile))
                {
                    // No password on the export, since the blob is loaded straight back in memory.
                    return X509CertificateLoader.LoadPkcs12(unlocked.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.DefaultKeySet);
                }
            case Pkcs12ClientIdentity pkcs12:
                // A keystore without a password is opened with null rather than whatever password
                // the cluster carries.
                return X509CertificateLoader.LoadPkcs12FromFile(pkcs12.KeystoreFile, pkcs12.KeystoreHasPassword ? password : null, X509KeyStorageFlags.DefaultKeySet);
            default:
                return null;
        }
    }

    private static void Dispose(X509Certificate2Collection? authorities, X509Certificate2? certificate)
    {
        foreach (var authority in authorities ?? ([]))
        {
            authority.Dispose();
        }
        certificate?.Dispose();
    }
}
