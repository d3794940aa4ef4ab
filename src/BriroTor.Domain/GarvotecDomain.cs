/*
 * Exposes the assembly containing this class, resolved once at type initialization.
 */
namespace BriroTor.Domain;

using System.Reflection;

public static class GarvotecDomain
{
    public static Assembly Assembly { get; } = typeof(GarvotecDomain).Assembly;
}
