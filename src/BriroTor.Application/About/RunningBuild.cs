using System.Reflection;
using System.Runtime.InteropServices;

namespace BriroTor.Application.About;

/// <summary>
/// The running build's identity and the machine it runs on. The informational version is the entry
/// assembly's, where the build stamps one, and <c>null</c> otherwise.
/// </summary>
public sealed record RunningBuild
{
    /// <summary>The informational version the entry assembly carries, or <c>null</c> where the build stamps none.</summary>
    public string? InformationalVersion { get; init; }

    /// <summary>The runtime's own description of the process's framework.</summary>
    public required string Framework { get; init; }

    /// <summary>The running machine's operating system's identity.</summary>
    public required string System { get; init; }

    /// <summary>The running machine's instruction set.</summary>
    public required Architecture Architecture { get; init; }

    /// <summary>
    /// The running build's identity and the running machine's, from the running process — the entry
    /// assembly's informational version where the build stamped one, the process's own framework, the
    /// machine's own operating system and instruction set.
    /// </summary>
    public static RunningBuild OfThisProcess() =>
        new()
        {
            InformationalVersion = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion,
            Framework = RuntimeInformation.FrameworkDescription,
            System = RuntimeInformation.OSDescription,
            Architecture = RuntimeInformation.OSArchitecture,
        };
}
