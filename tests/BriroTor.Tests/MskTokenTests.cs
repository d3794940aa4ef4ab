/*
 * Checks that when the AWS IAM token source blocks past the refresh's time limit, the refresh
 * gives up and reports a worded failure to the OAuth bearer target.
 */
using BriroTor.Domain.Connections;
using BriroTor.Infrastructure.Kafka;

namespace BriroTor.Tests;

public sealed class MskTokenTests
{
    [Fact]
    public void A_token_not_made_in_time_fails_the_handshake_in_words()
    {
        using var release = new ManualResetEventSlim();
        var target = new Target();

        new MskTokenRefresh(new Late(release), TimeSpan.FromMilliseconds(20))
            .Refresh(new AwsIamSettings { Region = "eu-west-1" }, target);
        // Released only after Refresh returns, so the source is still blocked when the refresh
        // gives up.
        release.Set();

        Assert.Equal("No AWS IAM token was made within 1 seconds.", target.Failure);
    }

    private sealed class Late(ManualResetEventSlim release) : IMskTokenSource
    {
        public MskToken Generate(AwsIamSettings settings)
        {
            release.Wait();
            throw new TimeoutException();
        }
    }

    private sealed class Target : IOAuthBearerTarget
    {
        public string? Failure { get; private set; }

        public void SetToken(string value, long lifetimeMs, string principal) { }

        public void SetFailure(string reason) => Failure = reason;
    }
}
