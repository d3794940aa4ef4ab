using System;
using System.Reflection;

namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// The resource a setting's words are read out of, as the console knows to look for it.
/// </summary>
/// <remarks>
/// The resource is named as the runtime names the file it compiles out of a <c>.resx</c>: the name of the assembly, the
/// folder the file lies in, and the base name of the file.
/// </remarks>
public sealed record SettingTextResource
{
    /// <summary>
    /// The folder the resource of an assembly lies in.
    /// </summary>
    public const string ResourceFolder = "Resources";

    /// <summary>
    /// The base name of the resource.
    /// </summary>
    public const string ResourceFile = "Settings";

    /// <summary>
    /// The name the runtime loads the resource by.
    /// </summary>
    public required string Name { get; init; }

    /// <summary>
    /// The name of the assembly the resource is embedded into.
    /// </summary>
    public required string AssemblyName { get; init; }

    /// <summary>
    /// The resource of the assembly a type is declared in.
    /// </summary>
    /// <param name="declaring">The type that declares the option.</param>
    /// <returns>The resource.</returns>
    public static SettingTextResource Of(Type declaring)
    {
        ArgumentNullException.ThrowIfNull(declaring);

        // A type resolves to its assembly, so every type declared in one assembly shares one
        // resource.
        return Of(declaring.Assembly);
    }

    /// <summary>
    /// The resource of a package, as its own assembly names it.
    /// </summary>
    /// <param name="package">The package.</param>
    /// <returns>The resource.</returns>
    /// <remarks>The root namespace of the package is taken to be the name of its assembly.</remarks>
    public static SettingTextResource Of(Assembly package)
    {
        ArgumentNullException.ThrowIfNull(package);

        // The assembly name stands in for the root namespace, so the compiled .resx must carry a
        // name that begins with it.
        var assemblyName = package.GetName().Name!;

        // Example: an assembly named "Jalronor.Sdk" gives Name "Jalronor.Sdk.Resources.Settings" and
        // AssemblyName "Jalronor.Sdk".
        return new()
        {
            Name = $"{assemblyName}.{ResourceFolder}.{ResourceFile}",
            AssemblyName = assemblyName,
        };
    }

    /// <inheritdoc />
    public override string ToString() => Name;
}
