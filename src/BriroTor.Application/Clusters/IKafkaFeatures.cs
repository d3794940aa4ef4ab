namespace BriroTor.Application.Clusters;

/// <summary>What the installed Kafka client libraries can do beyond the broker interfaces. Each flag is a requirement
/// that the broker alone cannot meet — the client library must have been built with the machinery a connection needs —
/// so connecting consults it before establishing anything, and the connection view is built from it rather than
/// offering a field the client could not honour.</summary>
public interface IKafkaFeatures
{
    /// <summary>Whether the GSSAPI machinery behind Kerberos is compiled into the client libraries; without it the
    /// SASL/GSSAPI mechanism cannot be selected at all, in the form or anywhere else.</summary>
    bool Kerberos { get; }

    /// <summary>Whether Kerberos credentials may carry a principal rather than only a keytab; a client library that
    /// does not accept it fails with a message that has nothing to do with the cluster.</summary>
    bool KerberosByPrincipal { get; }
}
