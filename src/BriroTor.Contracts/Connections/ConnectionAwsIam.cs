using System.Diagnostics.CodeAnalysis;

namespace BriroTor.Contracts.Connections;

/// <summary>
/// MSK IAM settings: the AWS SigV4 plumbing the SaslMechanism value alone does
/// not carry. The service signs nothing itself; the token is produced by the
/// AWS CLI run as this connection's `oauth.command` value, a process the
/// developer already runs (`aws`).
/// </summary>
public sealed record ConnectionAwsIam
{
    /// <summary>
    /// The AWS region the SigV4-signed token is scoped to (`aws sts
    /// get-caller-identity --region` on the generated token command). Required
    /// to produce a dispatchable connection at all — there is no implicit
    /// default region. Null and blank are equivalent; both mean "not entered."
    /// </summary>
    public string? Region { get; init; }

    /// <summary>
    /// An AWS CLI named profile, passed as `aws ... --profile` on the token
    /// command when present so its credentials resolve identically at
    /// connect time. Null and blank are equivalent (no profile — the AWS
    /// CLI's own default-profile resolution applies at connect time).
    /// </summary>
    public string? Profile { get; init; }
}
