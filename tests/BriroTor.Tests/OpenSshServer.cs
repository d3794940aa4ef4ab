using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace BriroTor.Tests;

/// <summary>
/// Debian's openssh-server on 127.0.0.1 on a free port with its own config file and a host key made for the test;
/// a test user (created when absent) signs in with a password set for this run, or with a key the config authorizes.
/// </summary>
public sealed class OpenSshServer : IAsyncLifetime
{
    public const string User = "brirotor-tunnel";

    private readonly string _folder = Directory.CreateTempSubdirectory("brirotor-sshd-").FullName;
    private Process? _sshd;

    public int Port { get; private set; }

    public string Password { get; } = Guid.NewGuid().ToString("N");

    public string KeyFile => Path.Combine(_folder, "user_key");

    /// <summary>The host key's public line, as known_hosts writes it after the host's name.</summary>
    public string HostKey { get; private set; } = "";

    /// <summary>A key's public line that the server does not have.</summary>
    public string OtherKey { get; private set; } = "";

    /// <summary>The host key's fingerprint as <c>ssh-keygen -l</c> prints it.</summary>
    public string Fingerprint { get; private set; } = "";

    public async Task InitializeAsync()
    {
        // The test user reads the authorized keys through this folder.
        await RunAsync("chmod", null, "755", _folder);
        var hostKey = Path.Combine(_folder, "host_key");
        await RunAsync("ssh-keygen", null, "-q", "-t", "ed25519", "-N", "", "-f", hostKey);
        await RunAsync("ssh-keygen", null, "-q", "-t", "ed25519", "-N", "", "-f", KeyFile);
        HostKey = (await File.ReadAllTextAsync(hostKey + ".pub")).Trim();
        OtherKey = (await File.ReadAllTextAsync(KeyFile + ".pub")).Trim();
        Fingerprint = (await RunAsync("ssh-keygen", null, "-l", "-f", hostKey + ".pub")).Split(' ')[1];
        File.Copy(KeyFile + ".pub", Path.Combine(_folder, "authorized_keys"));
        if (!File.ReadLines("/etc/passwd").Any(line => line.StartsWith(User + ":", StringComparison.Ordinal)))
            await RunAsync("useradd", null, "-M", User);
        await RunAsync("chpasswd", $"{User}:{Password}");

        using (var free = new TcpListener(IPAddress.Loopback, 0))
        {
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
        }

        var config = Path.Combine(_folder, "sshd_config");
        await File.WriteAllLinesAsync(config,
        [
            $"ListenAddress 127.0.0.1:{Port}", $"HostKey {hostKey}", "PidFile none", "UsePAM no", "StrictModes no",
            "PermitRootLogin no", "PasswordAuthentication yes", $"AuthorizedKeysFile {Path.Combine(_folder, "authorized_keys")}",
        ]);
        Directory.CreateDirectory("/run/sshd");
        _sshd = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", ["-D", "-e", "-f", config]) { RedirectStandardError = true })!;
        _sshd.BeginErrorReadLine();
        for (var tries = 0; ; tries++)
        {
            try
            {
                using var probe = new TcpClient();
                await probe.ConnectAsync(IPAddress.Loopback, Port);
                return;
            }
            catch (SocketException) when (tries < 100 && !_sshd.HasExited)
            {
                await Task.Delay(100);
            }
        }
    }

    public async Task DisposeAsync()
    {
        if (_sshd is not null)
        {
            _sshd.Kill();
            await _sshd.WaitForExitAsync();
            _sshd.Dispose();
        }

        Directory.Delete(_folder, recursive: true);
    }

    /// <summary>Hashes the host names of a known_hosts file, as Debian's ssh client writes them.</summary>
    public Task HashNamesAsync(string knownHosts) => RunAsync("ssh-keygen", null, "-H", "-f", knownHosts);

    /// <summary>Runs a tool to its end and answers what it printed; a failing tool fails the fixture.</summary>
    private static async Task<string> RunAsync(string tool, string? input, params string[] arguments)
    {
        using var run = Process.Start(new ProcessStartInfo(tool, arguments)
        {
            RedirectStandardInput = input is not null, RedirectStandardOutput = true, RedirectStandardError = true,
        })!;
        if (input is not null)
        {
            await run.StandardInput.WriteLineAsync(input);
            run.StandardInput.Close();
        }

        var output = await run.StandardOutput.ReadToEndAsync();
        var error = await run.StandardError.ReadToEndAsync();
        await run.WaitForExitAsync();
        return run.ExitCode == 0 ? output : throw new InvalidOperationException($"{tool} failed: {error}");
    }
}
