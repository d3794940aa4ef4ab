using System.Diagnostics;
using BriroTor.Application.Clusters;
using BriroTor.Application.Connections;
using BriroTor.Contracts.Connections;
using Jalronor.Sdk.Application.Dispatching;

namespace BriroTor.Tests;

/// <summary>
/// The Kafka broker stand-in (stubs/KafkaBroker) on free loopback ports, with plaintext, SASL and SASL-over-TLS
/// listeners and its token endpoint, and the app as <see cref="InfrastructureHost"/> wires it, with a plaintext
/// connection to the stand-in saved and opened.
/// </summary>
public sealed class StandInCluster : IAsyncLifetime
{
    public const string User = "alice";
    public const string Password = "alice-secret";
    public const string OAuthClient = "brirotor";
    public const string OAuthSecret = "brirotor-secret";

    private readonly Dictionary<string, string> _ready = [];
    private readonly InfrastructureHost _app = new();
    private Process? _broker;

    public IDispatcher Dispatcher => _app.Dispatcher;

    public Guid Connection { get; private set; }

    public string CaFile { get; } = Path.Combine(Path.GetTempPath(), $"kafka-stand-in-{Guid.NewGuid():N}.pem");

    /// <summary>The three brokers' addresses on one listener kind, as the ready line names it (plaintext, sasl_plaintext, sasl_ssl).</summary>
    public string Servers(string listener) => _ready[listener];

    public string TokenEndpoint => _ready["token"];

    public async Task InitializeAsync()
    {
        var ready = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        _broker = new Process
        {
            StartInfo = new ProcessStartInfo("dotnet")
            {
                ArgumentList =
                {
                    BrokerDll(), "--plaintext", "0,0,0", "--sasl-plaintext", "0,0,0", "--sasl-ssl", "0,0,0", "--ca-file", CaFile,
                    "--user", $"{User}:{Password}", "--oauth-client", $"{OAuthClient}:{OAuthSecret}", "--token-port", "0",
                    "--controller", "2", "--reassignment-seconds", "60", "--exit-with-stdin",
                },
                RedirectStandardOutput = true,
                // Its standard input closes with this process, so a test run that dies takes the brokers with it.
                RedirectStandardInput = true,
            },
        };
        _broker.OutputDataReceived += (_, line) =>
        {
            if (line.Data?.StartsWith("KafkaBroker ready ", StringComparison.Ordinal) != true) return;
            foreach (var pair in line.Data.Split(' ').Skip(2).Select(part => part.Split('=', 2)))
                _ready[pair[0]] = pair[1];
            ready.TrySetResult();
        };
        _broker.Start();
        _broker.BeginOutputReadLine();
        await ready.Task.WaitAsync(TimeSpan.FromSeconds(30));

        Connection = await SaveAsync(new SaveNewConnection("stand-in", Servers("plaintext"), ConnectionProtocol.Plaintext, null, "", ""));
        var opened = await Dispatcher.SendAsync(new OpenConnection(Connection));
        if (!opened.IsOpen) throw new InvalidOperationException($"The stand-in did not open: {opened.Refusal}");
    }

    /// <summary>Saves a connection through the dispatcher and answers its id.</summary>
    public async Task<Guid> SaveAsync(SaveNewConnection connection)
    {
        var saved = await Dispatcher.SendAsync(connection);
        return saved.Id ?? throw new InvalidOperationException(string.Join(", ", saved.Refusals));
    }

    public async Task DisposeAsync()
    {
        _app.Dispose();
        if (_broker is not null)
        {
            _broker.Kill(entireProcessTree: true);
            await _broker.WaitForExitAsync();
            _broker.Dispose();
        }
        File.Delete(CaFile);
    }

    /// <summary>The stand-in's program, built beside this project in the same configuration.</summary>
    private static string BrokerDll()
    {
        var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        var configuration = output.Parent!.Name;
        for (var folder = output; folder is not null; folder = folder.Parent)
        {
            var dll = Path.Combine(folder.FullName, "stubs", "KafkaBroker", "bin", configuration, output.Name, "KafkaBroker.dll");
            if (File.Exists(dll)) return dll;
        }
        throw new FileNotFoundException("The Kafka broker stand-in is not built.", "KafkaBroker.dll");
    }
}
