using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// Generates MSK IAM tokens for a connection's AWS settings.
/// </summary>
internal interface IMskTokenSource
{
    /// <summary>
    /// Each call generates a token from the given AWS settings.
    /// </summary>
    MskToken Generate(AwsIamSettings settings);
}
