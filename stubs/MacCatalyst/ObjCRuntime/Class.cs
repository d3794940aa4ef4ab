// Stands in for ObjCRuntime.Class of Mac Catalyst: the Objective-C class a managed type is registered as.
using System.Reflection;
using Foundation;

namespace ObjCRuntime;

/// <summary>
/// The Objective-C class of a managed type: its Register name, or the type's own name without one.
/// </summary>
public sealed class Class
{
    public Class(Type type)
    {
        ArgumentNullException.ThrowIfNull(type);
        Type = type;
        Name = type.GetCustomAttribute<RegisterAttribute>()?.Name ?? type.Name;
    }

    public string Name { get; }

    public Type Type { get; }
}
