using System.Globalization;
using Amazon;
using Amazon.Runtime;
using Amazon.Runtime.CredentialManagement;
using Amazon.Runtime.Credentials;
using AWS.MSK.Auth;
using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>The MSK tokens issued by AWS: the generator's own, fed credentials resolved once here — through the named profile, or the resolver for an unnamed connection.</summary>
internal sealed class AwsMskTokenSource : IMskTokenSource
{
    /// <inheritdoc />
    public MskToken Generate(AwsIamSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);

        var credentials = CredentialsOf(settings.Profile);
        // The generator is asynchronous but this member is synchronous, so the call blocks the
        // calling thread until the token is issued.
        var (value, expiresAtMs) = new AWSMSKAuthTokenGenerator()
            .GenerateAuthTokenFromCredentialsProvider(
                () => credentials,
                RegionEndpoint.GetBySystemName(settings.Region),
                false)
            .AsTask().GetAwaiter().GetResult();

        return new MskToken
        {
            Value = value,
            ExpiresAt = DateTimeOffset.FromUnixTimeMilliseconds(expiresAtMs),
        };
    }

    private static AWSCredentials CredentialsOf(string? profile)
    {
        if (profile is not null)
        {
            // The named profile, and no other one: a profile that is not there must not fall through to an ambient default chain.
            return new CredentialProfileStoreChain().TryGetAWSCredentials(profile, out var credentials)
                ? credentials
                : throw NoCredentials(profile);
        }

        // The resolver raises exactly when its chain holds nothing, which is the one state reported as missing credentials.
        try
        {
            return DefaultAWSCredentialsIdentityResolver.GetCredentials(null);
        }
        catch (AmazonClientException)
        {
            // The message names the profile the resolver would have used, so the user sees which
            // one held nothing.
            throw NoCredentials(DefaultAWSCredentialsIdentityResolver.GetProfileName());
        }
    }

    private static InvalidOperationException NoCredentials(string profile)
    {
        var culture = CultureInfo.CurrentUICulture;
        return new(string.Format(culture, MskTokenRefresh.Texts.GetString("MskToken_NoCredentials", culture)!, profile));
    }
}
