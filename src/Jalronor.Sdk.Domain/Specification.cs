using System.Linq.Expressions;

namespace Jalronor.Sdk.Domain;

/// <summary>
/// A rule a candidate meets or not, written as an expression so a repository can hand it to its
/// store.
/// </summary>
/// <typeparam name="T">The type of the candidates.</typeparam>
public abstract class Specification<T>
{
    /// <summary>Gets the rule as an expression.</summary>
    public abstract Expression<Func<T, bool>> ToExpression();
}
