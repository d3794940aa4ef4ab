namespace Jalronor.Sdk.Security.Authorization;

/// <summary>
/// Declares that what a request does requires the user to have verified the email address they
/// signed in with.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public sealed class RequiresVerifiedEmailAttribute : Attribute
{
}
