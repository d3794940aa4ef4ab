namespace Jalronor.Sdk.Desktop.Updates
{
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Options;

    /// <summary>
    /// The updates of a desktop app that asks a manifest of updates for a newer version, and
    /// for the address that the newer version is packaged and offered from.
    /// </summary>
    /// <remarks>
    /// <para>The manifest is a small JSON document beneath the feed, at <see cref="ManifestPath" /> for
    /// the stable channel and at <see cref="BetaManifestPath" /> for the beta channel:
    /// <c>{ "version": "2.1.0", "url": "…", "notes": "…" }</c>. It gives the newest version
    /// of the app, the address of its package, and the notes of the release. This implementation
    /// only offers an update that the person downloads and installs themselves. It compares the
    /// version of the application with the version that the manifest names, and offers only a
    /// greater version.</para>
    /// <para>The channel is read from the <see cref="IDesktopUpdateChannelSource"/> on each check.</para>
    /// </remarks>
    public sealed class ManifestDesktopUpdates : IDesktopUpdates
    {
        /// <summary>The name that the HTTP client of the feed is registered under.</summary>
        public const string HttpClientName = "Jalronor.Sdk.Desktop.Updates";

        /// <summary>The address the manifest of the feed for the stable channel is served from, beneath the feed.</summary>
        public const string ManifestPath = "macos/manifest.json";

        /// <summary>The address the manifest of the feed for the beta channel is served from, beneath the feed.</summary>
        public const string BetaManifestPath = "macos/beta/manifest.json";
        private readonly IHttpClientFactory _clients;
        private readonly DesktopUpdatesOptions _options;
        private readonly ILogger<ManifestDesktopUpdates> _logger;
        private readonly IDesktopUpdateChannelSource _channel;
        private readonly DesktopUpdatePolicy _policy;

        /// <summary>Initializes a new desktop app that asks the feed for updates.</summary>
        /// <param name="clients">The clients of the HTTP calls.</param>
        /// <param name="options">The address the feed is reachable at, and the current version.</param>
        /// <param name="logger">The logger that the checks are reported to.</param>
        /// <param name="channel">The channel whose manifest the update check asks for. It is read on each check.</param>
        public ManifestDesktopUpdates(
            IHttpClientFactory clients,
            IOptions<DesktopUpdatesOptions> options,
            ILogger<ManifestDesktopUpdates> logger,
            IDesktopUpdateChannelSource channel)
        {
            ArgumentNullException.ThrowIfNull(clients);
            ArgumentNullException.ThrowIfNull(options);
            ArgumentNullException.ThrowIfNull(logger);
            ArgumentNullException.ThrowIfNull(channel);
            this._clients = clients;
            this._options = options.Value;
            this._logger = logger;
            this._channel = channel;
            this._policy = new DesktopUpdatePolicy(clients, this._options, logger);
        }

        /// <inheritdoc />
        public async Task<DesktopUpdate?> CheckAsync(CancellationToken cancellationToken)
        {
            // Without a feed address or a current version that parses, nothing can be compared, so
            // the check ends quietly with no update rather than throwing.
            Uri? feed = this._options.FeedAddress();

            if (feed == null || !SemanticVersion.TryParse(this._options.CurrentVersion, out SemanticVersion? current))
            {
                return null;
            }

            // The channel is read on every check, so a switch between stable and beta takes effect
            // on the next check without rebuilding this object.
            DesktopUpdateChannel channel = await this._channel.ReadAsync(cancellationToken);

            // Both manifest paths are relative, so they resolve against the feed; the feed needs a
            // trailing slash for the path to land beneath it rather than replace its last segment.
            Uri manifestAddress = new Uri(
                feed,
                channel == DesktopUpdateChannel.Beta ? BetaManifestPath : ManifestPath);

            Manifest? manifest = await this.ReadAsync(manifestAddress, cancellationToken);

            // A manifest that could not be read has already been logged by ReadAsync, so this only
            // stops the check.
            if (manifest == null)
            {
                return null;
            }

            // A version that is not semantic or a package address that is not absolute makes the
            // whole manifest unusable, and no partial update is offered.
            if (!SemanticVersion.TryParse(manifest.Version, out SemanticVersion? latest)
                || !Uri.TryCreate(manifest.Url, UriKind.Absolute, out Uri? package))
            {
                this._logger.LogWarning(
                    "The manifest of updates at {Manifest} names no semantic version and absolute package address, so the desktop app is not offered an update.",
                    manifestAddress);

                return null;
            }

            // Only a strictly greater version is offered: an equal one means up to date, and a
            // lower one, such as a beta build running against a stable manifest, is never offered
            // as a downgrade.
            if (latest.CompareTo(current) <= 0)
            {
                return null;
            }

            // The policy is asked only after a newer version is known, so its call is made only
            // when there is something to offer.
            return new DesktopUpdate
            {
                Version = manifest.Version,
                Mode = DesktopUpdateMode.Download,
                PackageUri = package,
                Notes = ReleaseNotes.Of(manifest.Notes),
                Mandatory = await this._policy.RequiresUpdateAsync(cancellationToken),
            };
        }

        /// <inheritdoc />
        public Task ApplyAsync(DesktopUpdate update, IProgress<int> progress, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(update);

            // This implementation only offers downloads, so applying one is always refused; the
            // person installs the package from its address.
            throw new InvalidOperationException(
                $"The update {update.Version} is of {update.Mode}, which the person installs from its {nameof(DesktopUpdate.PackageUri)}: only an update of {DesktopUpdateMode.ApplyInPlace} is applied by "
                + "the app.");
        }

        /// <summary>Reads the manifest at <paramref name="address"/>, or <c>null</c> when it cannot be read.</summary>
        private async Task<Manifest?> ReadAsync(Uri address, CancellationToken cancellationToken)
        {
            try
            {
                using HttpClient client = this._clients.CreateClient(HttpClientName);
                using HttpResponseMessage response = await client.GetAsync(address, cancellationToken);

                if (!response.IsSuccessStatusCode)
                {
                    this._logger.LogWarning(
                        "The manifest of updates at {Manifest} answered {Status}, so the desktop app is not offered an update.",
                        address,
                        (int)response.StatusCode);

                    return null;
                }

                // A body of JSON null gives no manifest, and it is turned into a JsonException so
                // it is logged as invalid JSON like any other bad body.
                return await response.Content.ReadFromJsonAsync<Manifest>(cancellationToken)
                    ?? throw new JsonException("The manifest is empty.");
            }
            catch (JsonException refused)
            {
                this._logger.LogWarning(
                    refused,
                    "The manifest of updates at {Manifest} is not valid JSON, so the desktop app is not offered an update.",
                    address);
            }
            catch (Exception refused) when (refused is HttpRequestException || (refused is OperationCanceledException && !cancellationToken.IsCancellationRequested))
            {
                this._logger.LogWarning(
                    refused,
                    "The manifest of updates at {Manifest} could not be reached, so the desktop app is not offered an update.",
                    address);
            }

            return null;
        }

        private sealed record Manifest
        {
            [JsonPropertyName("version")]
            public string? Version { get; init; }

            [JsonPropertyName("url")]
            public string? Url { get; init; }

            [JsonPropertyName("notes")]
            public string? Notes { get; init; }
        }
    }
}
