namespace BriroTor.Application.About;

/// <summary>Describes the embedded Kafka client library.</summary>
public interface IKafkaClientInfo
{
    /// <summary>
    /// The version of the embedded <c>librdkafka</c> build, as the managed layer names it, where there is one to name;
    /// <c>null</c> otherwise — never a fabricated version.
    /// </summary>
    string? Version { get; }
}
