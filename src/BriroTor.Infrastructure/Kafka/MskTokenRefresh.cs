using System.Globalization;
using System.Resources;
using Confluent.Kafka;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// Obtains an MSK token when one is asked for and hands it to the client.
///
/// The generation must not run on a thread of the client's own. It is started on the
/// thread pool and waited for a bounded time, which is not a block the library holds.
/// </summary>
internal sealed class MskTokenRefresh
{
    /// <summary>
    /// The principal an MSK token is presented as.
    /// </summary>
    public const string Principal = "Garvotec";

    private readonly IMskTokenSource _source;
    private readonly TimeSpan _limit;

    public MskTokenRefresh(IMskTokenSource source, TimeSpan limit)
    {
        _source = source;
        _limit = limit;
    }

    /// <summary>
    /// The handler a connection passes to Confluent.Kafka when a user supplies AWS
    /// settings, or <c>null</c> when none are given.
    /// </summary>
    public Action<IClient, string>? HandlerOf(ClusterAccess access)
    {
        ArgumentNullException.ThrowIfNull(access);

        return access.Security.AwsIam is { } settings
            ? (client, _) => Refresh(settings, new ClientTarget(client))
            : null;
    }

    /// <summary>
    /// Generates a token and lodges it. A failure is lodged as well, so the client
    /// waits for the next attempt instead of presenting a credential the broker
    /// rejects.
    /// </summary>
    public void Refresh(AwsIamSettings settings, IOAuthBearerTarget target)
    {
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(target);

        // The source runs on the thread pool so a slow generation never blocks the client's own
        // thread past the limit.
        var generation = Task.Run(() => _source.Generate(settings));

        MskToken token;

        try
        {
            // On timeout the generation keeps running in the background; its result is dropped and
            // the failure lodged instead.
            if (!generation.Wait(_limit))
            {
                var culture = CultureInfo.CurrentUICulture;
                target.SetFailure(string.Format(culture,
                    Texts.GetString("MskToken_TimedOut", culture),
                    (int)Math.Ceiling(_limit.TotalSeconds)));

                return;
            }

            token = generation.GetAwaiter().GetResult();
        }
        catch (AggregateException exception) when (exception.InnerException is { } inner)
        {
            target.SetFailure(inner.Message);

            return;
        }
        catch (Exception exception)
        {
            target.SetFailure(exception.Message);

            return;
        }

        // Expiry is handed over in Unix milliseconds, the unit the client expects for a token
        // lifetime.
        target.SetToken(token.Value, token.ExpiresAt.ToUnixTimeMilliseconds(), Principal);
    }

    internal static readonly ResourceManager Texts = new(
        "BriroTor.Infrastructure.Resources.Kafka.MskTokenRefresh",
        typeof(MskTokenRefresh).Assembly);
}
