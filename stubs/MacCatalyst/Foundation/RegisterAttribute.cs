// Stands in for Foundation.RegisterAttribute of Mac Catalyst: names a managed class for the Objective-C runtime.
namespace Foundation;

/// <summary>
/// Gives a managed class the name the Objective-C runtime finds it under.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class RegisterAttribute : Attribute
{
    public RegisterAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; }
}
