// Stand-in for AWS.MSK.Auth's AWSMSKAuthTokenGenerator (the package is not served by the registry):
// only the member BriroTor.Infrastructure's AwsMskTokenSource calls. The token is a SigV4-presigned
// kafka-cluster:Connect URL, signed by AWSSDK.Core's own presigned-URL signer, in base64url.
using System.Globalization;
using System.Text;
using Amazon;
using Amazon.Runtime;
using Amazon.Runtime.Internal;
using Amazon.Runtime.Internal.Auth;

namespace AWS.MSK.Auth;

/// <summary>Issues the bearer tokens an MSK cluster accepts for IAM access control.</summary>
public sealed class AWSMSKAuthTokenGenerator
{
    /// <summary>The service name the signature is scoped to.</summary>
    private const string Service = "kafka-cluster";

    /// <summary>How long a token is good for, in seconds.</summary>
    private const int ExpirySeconds = 900;

    /// <summary>
    /// Signs a <c>kafka-cluster:Connect</c> request to the region's MSK endpoint with the
    /// credentials the provider gives, and answers the presigned URL in base64url with the
    /// instant it expires, in milliseconds since the epoch.
    /// </summary>
    public async ValueTask<(string token, long expiryMs)> GenerateAuthTokenFromCredentialsProvider(
        Func<AWSCredentials> credentialsProvider, RegionEndpoint region, bool useAsync = false)
    {
        ArgumentNullException.ThrowIfNull(credentialsProvider);
        ArgumentNullException.ThrowIfNull(region);

        var provider = credentialsProvider()
            ?? throw new AmazonClientException("The credentials provider gave no credentials.");
        var credentials = useAsync
            ? await provider.GetCredentialsAsync().ConfigureAwait(false)
            : provider.GetCredentials();

        var request = new DefaultRequest(new ConnectRequest(), Service)
        {
            HttpMethod = "GET",
            Endpoint = new Uri($"https://kafka.{region.SystemName}.amazonaws.com/"),
        };
        request.Parameters["Action"] = "kafka-cluster:Connect";
        request.Parameters["X-Amz-Expires"] = ExpirySeconds.ToString(CultureInfo.InvariantCulture);
        // Temporary credentials carry a session token, which the signature has to cover.
        if (credentials.UseToken)
        {
            request.Parameters["X-Amz-Security-Token"] = credentials.Token;
        }

        var signed = AWS4PreSignedUrlSigner.SignRequest(
            request, null, null, credentials.AccessKey, credentials.SecretKey, Service, region.SystemName);
        var url = $"{AmazonServiceClient.ComposeUrl(request)}&{signed.ForQueryParameters}";

        var signedAt = DateTime.ParseExact(signed.ISO8601DateTime, "yyyyMMdd'T'HHmmss'Z'",
            CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        var expiry = new DateTimeOffset(signedAt, TimeSpan.Zero).AddSeconds(ExpirySeconds).ToUnixTimeMilliseconds();

        var token = Convert.ToBase64String(Encoding.UTF8.GetBytes(url)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        return (token, expiry);
    }

    /// <summary>The request the signer wraps; it carries nothing of its own.</summary>
    private sealed class ConnectRequest : AmazonWebServiceRequest;
}
