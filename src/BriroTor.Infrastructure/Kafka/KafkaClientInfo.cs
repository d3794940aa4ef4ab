/*
 * Reports the version of the linked Kafka client library, read fresh on each access.
 */
using Confluent.Kafka;
using BriroTor.Application.About;

namespace BriroTor.Infrastructure.Kafka;

internal sealed class KafkaClientInfo : IKafkaClientInfo
{
    public string Version => Library.VersionString;
}
