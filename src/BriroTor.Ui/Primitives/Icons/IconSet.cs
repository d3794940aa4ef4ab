using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Extensions.Logging;

namespace BriroTor.Ui.Primitives.Icons;

/// <summary>
/// The icons embedded in an assembly: <c>icons/{name}.svg</c>, with an optional dark-mode twin
/// <c>icons/{name}_dark.svg</c> that makes it a <see cref="ThemedIcon"/>.
/// </summary>
/// <remarks>
/// Each file is a whole SVG on the 24px viewBox; only its children are kept, since the
/// <see cref="Icon"/> component draws the outer element itself. A drawing is read once and kept.
/// </remarks>
public sealed class IconSet : IIconSet
{
    private const string ThePrefix = "icons/";
    private const string TheExtension = ".svg";
    private const string TheDark = "_dark";

    private readonly Assembly _assembly;
    private readonly ILogger<IconSet> _logger;
    private readonly HashSet<string> _resources;
    private readonly ConcurrentDictionary<string, IconDrawing?> _drawn = new(StringComparer.Ordinal);

    public IconSet(Assembly assembly, ILogger<IconSet> logger)
    {
        ArgumentNullException.ThrowIfNull(assembly);
        ArgumentNullException.ThrowIfNull(logger);
        _assembly = assembly;
        _logger = logger;
        // Windows writes the recursive folder with backslashes; both read as the same name.
        _resources = assembly.GetManifestResourceNames()
            .Where(resource => resource.Replace('\\', '/').StartsWith(ThePrefix, StringComparison.Ordinal))
            .ToHashSet(StringComparer.Ordinal);
    }

    /// <inheritdoc/>
    public IconDrawing? Find(string name)
    {
        ArgumentNullException.ThrowIfNull(name);
        return _drawn.GetOrAdd(name, Draw);
    }

    private IconDrawing? Draw(string name)
    {
        var light = Read(name);
        if (light is null)
        {
            // Logged once per name, since a missing drawing is remembered as missing.
            _logger.LogWarning("The icon {Name} is not in the icon set.", name);
            return null;
        }

        return Read(name + TheDark) is { } dark
            ? new ThemedIcon { Light = light, Dark = dark }
            : new SingleIcon { Markup = light };
    }

    /// <summary>The children of the named file's outer svg element; null when there is no such file.</summary>
    private string? Read(string name)
    {
        var resource = _resources.FirstOrDefault(each =>
            string.Equals(each.Replace('\\', '/'), ThePrefix + name + TheExtension, StringComparison.Ordinal));
        if (resource is null)
        {
            return null;
        }

        using var stream = _assembly.GetManifestResourceStream(resource)!;
        using var reader = new StreamReader(stream);
        var svg = reader.ReadToEnd();

        var opened = svg.IndexOf("<svg", StringComparison.Ordinal);
        var start = opened < 0 ? -1 : svg.IndexOf('>', opened);
        var end = svg.LastIndexOf("</svg>", StringComparison.Ordinal);
        // A file that is not one svg element is taken whole, so what it holds still shows.
        return start < 0 || end < start ? svg.Trim() : svg[(start + 1)..end].Trim();
    }
}
