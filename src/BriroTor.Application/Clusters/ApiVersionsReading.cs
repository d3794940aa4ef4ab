using Jalronor.Sdk.Domain;

namespace BriroTor.Application.Clusters;

/// <summary>What one contact's version baseline came back as: either a typed read of <see
/// cref="Versions"/>, or a refusal mid-flight (the transport inside, the deadline outer). Never a
/// thrown exception.</summary>
public sealed record ApiVersionsReading
{
    /// <summary>
    /// Private, so only Read and Refused build one: Versions is non-null exactly when Result is a
    /// success.
    /// </summary>
    private ApiVersionsReading(BrokerApiVersions? versions, Result result)
    {
        Versions = versions;
        Result = result;
    }

    /// <summary>A successful read carrying the broker's advertised versions.</summary>
    public static ApiVersionsReading Read(BrokerApiVersions versions)
    {
        // Rejecting null here keeps a successful read from ever carrying null Versions.
        ArgumentNullException.ThrowIfNull(versions);
        return new ApiVersionsReading(versions, Result.Success());
    }

    /// <summary>The call refused (a transport failure, a deadline).</summary>
    public static ApiVersionsReading Refused(Error error) =>
        new ApiVersionsReading(null, Result.Failure(error));

    public BrokerApiVersions? Versions { get; }

    public Result Result { get; }
}
