// Stands in for UniformTypeIdentifiers.UTType of Mac Catalyst: the uniform type identifier of a file extension.
namespace UniformTypeIdentifiers;

/// <summary>
/// A uniform type identifier. Extensions the system knows map to their declared identifier; any
/// other gets a dynamic one, as macOS does.
/// </summary>
public sealed class UTType
{
    // The declared types of the extensions this machine knows.
    private static readonly Dictionary<string, string> Declared = new(StringComparer.OrdinalIgnoreCase)
    {
        ["json"] = "public.json",
        ["yaml"] = "public.yaml",
        ["yml"] = "public.yaml",
        ["pem"] = "public.x509-certificate",
        ["crt"] = "public.x509-certificate",
        ["cer"] = "public.x509-certificate",
        ["p12"] = "com.rsa.pkcs-12",
        ["pfx"] = "com.rsa.pkcs-12",
    };

    private UTType(string identifier, bool dynamic)
    {
        Identifier = identifier;
        Dynamic = dynamic;
    }

    public string Identifier { get; }

    /// <summary>
    /// True for an identifier made up for an extension no type declares.
    /// </summary>
    public bool Dynamic { get; }

    /// <summary>
    /// The type of a file extension given without its dot; null for an empty one.
    /// </summary>
    public static UTType? CreateFromExtension(string filenameExtension)
    {
        if (string.IsNullOrEmpty(filenameExtension))
            return null;
        return Declared.TryGetValue(filenameExtension, out var identifier)
            ? new UTType(identifier, dynamic: false)
            : new UTType($"dyn.ext.{filenameExtension.ToLowerInvariant()}", dynamic: true);
    }
}
