/*
 * Produces the bearer token for an OAUTHBEARER login to a cluster. TokenAsync prefers AWS IAM:
 * when the security settings carry IAM settings, the MSK signer generates the token. Otherwise an
 * OAuth client is required, and a token is fetched from its endpoint with the client-credentials
 * grant. Failures from the signer, the endpoint or the response body become a ProtocolRefusal
 * carrying a cluster error, while cancellation is not turned into a refusal.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Connections;
using BriroTor.Infrastructure.Kafka;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>
/// Where the OAUTHBEARER tokens of the own mechanism are taken from.
/// </summary>
internal sealed class OAuthBearerTokens
{
    private readonly HttpClient http;
    private readonly IMskTokenSource msk;

    /// <summary>Creates the sources with an HttpClient and the MSK signer.</summary>
    public OAuthBearerTokens(HttpClient http, IMskTokenSource msk)
    {
        this.http = http;
        this.msk = msk;
    }

    /// <summary>Takes the token of a cluster.</summary>
    public async Task<string> TokenAsync(ClusterAccess access, CancellationToken cancellationToken)
    {
        AwsIamSettings? iam = access.Security.AwsIam;
        if (iam is not null)
        {
            try
            {
                // The client waits for the token indefinitely; the operation's token
                // decides when the wait ends.
                Task<MskToken> generating = Task.Run(() => msk.Generate(iam), CancellationToken.None);
                // On cancellation WaitAsync throws OperationCanceledException, which the filter
                // below lets through; the abandoned generation may still finish in the background.
                return (await generating.WaitAsync(cancellationToken).ConfigureAwait(false)).Value;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // Any other failure, including one thrown by Generate, is reported as refused
                // credentials with the exception's message.
                throw new ProtocolRefusal(ClusterErrors.CredentialsRefused(ex.Message));
            }
        }

        // With neither IAM nor OAuth settings there is no way to produce a token, so the mechanism
        // is reported as unsupported.
        OAuthClient oauth = access.Security.OAuth
            ?? throw new ProtocolRefusal(ProtocolErrors.MechanismUnsupported("OAUTHBEARER"));

        // A missing client secret is sent as an empty one.
        return await FromTheEndpointAsync(oauth, access.ClientSecret ?? string.Empty, cancellationToken).ConfigureAwait(false);
    }

    private async Task<string> FromTheEndpointAsync(OAuthClient client, string secret, CancellationToken cancellationToken)
    {
        var form = new Dictionary<string, string>
        {
            ["grant_type"] = "client_credentials",
        };
        if (client.Scope is { } scope)
        {
            form["scope"] = scope;
        }

        using var request = new HttpRequestMessage(HttpMethod.Post, client.TokenEndpoint)
        {
            Content = new FormUrlEncodedContent(form),
        };

        // Id and secret are percent-escaped before being joined by a colon, so a colon inside
        // either cannot split the pair; an id "a:b" becomes "a%3Ab".
        request.Headers.Authorization = new AuthenticationHeaderValue(
            "Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes(Uri.EscapeDataString(client.ClientId) + ":" + Uri.EscapeDataString(secret))));

        HttpResponseMessage response;
        try
        {
            response = await http.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // Only transport failures are mapped here; a cancelled or timed-out send surfaces as
            // its own exception.
            throw new ProtocolRefusal(ClusterErrors.TokenEndpointUnreachable(ex.Message));
        }

        using (response)
        {
            // The body is read before the status check so the text of an error response can go
            // into the refusal.
            string body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                // The secret must never arrive in the error text of the caller.
                var redacted = secret.Length == 0 ? body : body.Replace(secret, "***", StringComparison.Ordinal);
                throw new ProtocolRefusal(ClusterErrors.CredentialsRefused(redacted));
            }

            try
            {
                using JsonDocument json = JsonDocument.Parse(body);
                // Only a non-empty string access_token is accepted; a missing or empty value falls
                // through to the refusal below.
                if (json.RootElement.TryGetProperty("access_token", out JsonElement token)
                    && token.GetString() is { Length: > 0 } value)
                {
                    return value;
                }

                // This ProtocolRefusal is not a JsonException, so the catch below leaves it alone.
                throw new ProtocolRefusal(ClusterErrors.CredentialsRefused("The endpoint of the token answered no access_token."));
            }
            catch (JsonException)
            {
                throw new ProtocolRefusal(ClusterErrors.CredentialsRefused("The endpoint of the token answered no JSON."));
            }
        }
    }
}
