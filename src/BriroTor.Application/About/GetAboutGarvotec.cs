using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;

namespace BriroTor.Application.About;

/// <summary>Asks for what the About sheet shows.</summary>
public sealed record GetAboutGarvotec : IQuery<AboutGarvotec>;

/// <summary>
/// Assembles the About sheet: the built version and the running build's identity, the bundled typefaces,
/// the editor, the embedded libraries, and their licenses.
/// </summary>
internal sealed class GetAboutGarvotecHandler :
    IQueryHandler<GetAboutGarvotec, AboutGarvotec>
{
    /// <summary>Of a machine of development, the version of a build that never went through the packaging pipeline.</summary>
    private const string OfAMachineOfDevelopment = "0.0.0";

    /// <summary>The prefix of the runtime's framework description, of which what follows is the runtime's version.</summary>
    private const string TheDotNet = ".NET ";

    /// <summary>The notices of what Garvotec itself is built upon, in the order they are displayed.</summary>
    /// <remarks>The narrative dependencies — by name, project, and SPDX license with a link — not a legal transcript.</remarks>
    private static readonly IReadOnlyList<ThirdPartyNotice> Notices =
    [
        Notice("Inter", "SIL OFL 1.1", "https://github.com/rsms/inter/blob/master/LICENSE.txt"),
        Notice("JetBrains Mono", "SIL OFL 1.1", "https://github.com/JetBrains/JetBrainsMono/blob/master/OFL.txt"),
        Notice("CodeMirror", "MIT", "https://github.com/codemirror/dev/blob/main/LICENSE"),
        Notice("Confluent.Kafka", "Apache-2.0", "https://github.com/confluentinc/confluent-kafka-dotnet/blob/master/LICENSE"),
        Notice("librdkafka", "BSD-2-Clause", "https://github.com/confluentinc/librdkafka/blob/master/LICENSE"),
        Notice("AWS.MSK.Auth", "Apache-2.0", "https://github.com/aws/aws-msk-iam-sasl-signer-net/blob/main/LICENSE"),
        Notice("AWSSDK.Core", "Apache-2.0", "https://github.com/aws/aws-sdk-net/blob/main/License.txt"),
        Notice("AWSSDK.SecurityToken", "Apache-2.0", "https://github.com/aws/aws-sdk-net/blob/main/License.txt"),
        Notice("SSH.NET", "MIT", "https://github.com/sshnet/SSH.NET/blob/develop/LICENSE"),
        Notice("BouncyCastle.Cryptography", "MIT", "https://github.com/bcgit/bc-csharp/blob/master/LICENSE.html"),
        Notice("YamlDotNet", "MIT", "https://github.com/aaubry/YamlDotNet/blob/master/LICENSE.txt"),
        Notice("Velopack", "MIT", "https://github.com/velopack/velopack/blob/develop/LICENSE"),
        Notice("CommunityToolkit.Maui", "MIT", "https://github.com/CommunityToolkit/Maui/blob/main/LICENSE"),
    ];

    private readonly Microsoft.Extensions.Options.IOptions<Jalronor.Sdk.Desktop.DesktopUpdatesOptions> _options;
    private readonly RunningBuild _build;
    private readonly IKafkaClientInfo _kafka;

    /// <param name="options">The updates product's options, source of the version the running build was packaged as.</param>
    /// <param name="build">The running build's framework, machine, and informational version.</param>
    /// <param name="kafka">Describes the embedded <c>librdkafka</c> build.</param>
    public GetAboutGarvotecHandler(
        Microsoft.Extensions.Options.IOptions<Jalronor.Sdk.Desktop.DesktopUpdatesOptions> options,
        RunningBuild build,
        IKafkaClientInfo kafka)
    {
        // The options' Value is read on each HandleAsync call, not captured here.
        _options = options;
        _build = build;
        _kafka = kafka;
    }

    public Task<AboutGarvotec> HandleAsync(GetAboutGarvotec query, CancellationToken cancellationToken)
    {
        // The query carries no data, but a null one is still rejected.
        ArgumentNullException.ThrowIfNull(query);

        // The running build's version is its informational version's leading segment, ahead of the
        // build-metadata separator; what follows the separator is the commit.
        var (version, commit) = Split(_build.InformationalVersion);

        // The version the updates client checks against names the build where it is set; otherwise the
        // informational version does, and a build with neither is a machine of development.
        string displayed = string.IsNullOrWhiteSpace(_options.Value.CurrentVersion)
            ? version ?? OfAMachineOfDevelopment
            : _options.Value.CurrentVersion!.Trim();

        // Nothing here awaits, so the result is built synchronously, and every result shares the
        // one static Notices list in its display order. The framework prefix is matched ordinally
        // and stripped only when present: ".NET 1.2.3" shows as "1.2.3", and any other description
        // shows as it is.
        return Task.FromResult(new AboutGarvotec
        {
            Version = displayed,
            Commit = commit,
            DotNet = _build.Framework.StartsWith(TheDotNet, StringComparison.Ordinal) ? _build.Framework[TheDotNet.Length..].Trim() : _build.Framework,
            System = _build.System,
            Architecture = _build.Architecture,
            Librdkafka = _kafka.Version,
            Notices = Notices,
        });
    }

    /// <summary>Splits the informational version into the version and the commit.</summary>
    /// <param name="informational">The running build's informational version.</param>
    /// <returns>The version and commit, each <c>null</c> where absent.</returns>
    private static (string? Version, string? Commit) Split(string? informational)
    {
        // A missing or blank informational version yields neither part, so the displayed version
        // comes from the options or falls back to 0.0.0.
        if (string.IsNullOrWhiteSpace(informational))
            return (null, null);

        // Only the first '+' splits: "1.4.0+abc+x" gives version "1.4.0" and commit "abc+x". With
        // no '+', the commit is empty and becomes null.
        int joint = informational.IndexOf('+', StringComparison.Ordinal);
        string version = (joint < 0 ? informational : informational[..joint]).Trim();
        string commit = joint < 0 ? string.Empty : informational[(joint + 1)..].Trim();
        // Empty halves become null: "+abc" yields no version, so the caller falls back to 0.0.0
        // unless the options set one, and "1.4.0+" yields no commit.
        return (version.Length == 0 ? null : version, commit.Length == 0 ? null : commit);
    }

    /// <summary>Names one dependency with its license and where the license is read.</summary>
    private static ThirdPartyNotice Notice(string name, string license, string address) =>
        new() { Name = name, License = license, LicenseAddress = new Uri(address) };
}
