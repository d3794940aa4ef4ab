namespace Jalronor.Sdk.Security.Authorization;

using System.Reflection;

/// <summary>
/// The work that is not required to be done for a user with a proven email address.
/// </summary>
/// <remarks>
/// <para>
/// Work is covered when it is listed by type, when its namespace is listed exactly, or when its
/// assembly is listed.
/// </para>
/// </remarks>
public sealed class WorkWithoutAProvenAddress
{
    /// <summary>
    /// Gets the work the proof of an address is not asked to precede.
    /// </summary>
    public IReadOnlyCollection<Type> Work { get; init; } = [];

    /// <summary>
    /// Gets the namespaces whose work is not asked for it, compared exactly.
    /// </summary>
    public IReadOnlyCollection<string> Namespaces { get; init; } = [];

    /// <summary>
    /// Gets the assemblies whose work is not asked for it.
    /// </summary>
    public IReadOnlyCollection<Assembly> Assemblies { get; init; } = [];

    /// <summary>
    /// Registers work.
    /// </summary>
    /// <param name="work">The work the proof is not asked to precede.</param>
    /// <returns>The registration.</returns>
    public static WorkWithoutAProvenAddress Of(params Type[] work)
    {
        ArgumentNullException.ThrowIfNull(work);
        // Copies the array, so changing it after registration changes nothing. Namespaces and
        // assemblies stay empty.
        return new() { Work = [.. work] };
    }

    /// <summary>
    /// Determines whether work stands outside the proof's requirement.
    /// </summary>
    /// <param name="work">The request a pipeline is about to handle.</param>
    /// <returns>true when its list names it, by type, namespace, or assembly.</returns>
    public bool Covers(Type work)
    {
        ArgumentNullException.ThrowIfNull(work);

        // All three checks are exact. A subtype of a listed type is not covered, nor is A.B.C when
        // A.B is listed. A type in the global namespace has no namespace, so it is covered only by
        // type or assembly.
        return Work.Contains(work)
            || (work.Namespace is { } ns && Namespaces.Contains(ns, StringComparer.Ordinal))
            || Assemblies.Contains(work.Assembly);
    }
}
