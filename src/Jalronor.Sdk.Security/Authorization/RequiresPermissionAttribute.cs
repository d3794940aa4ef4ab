namespace Jalronor.Sdk.Security.Authorization;

/// <summary>
/// Declares what a request is allowed to do, so the pipeline can decide it before it is done.
/// </summary>
/// <remarks>
/// <para>
/// What the request needs is one or more <see cref="Access"/> — a permission at a level — and
/// nothing about which tenant or which organisation it concerns, because the grant itself is the
/// instance.
/// </para>
/// </remarks>
/// <example>
/// A request that needs to change the current tenant's settings, and nothing else:
/// <code>
/// [RequiresPermission("tenant.settings.manage", AccessLevel.Write)]
/// public sealed record UpdateTenantSettingsCommand(TenantSettings Settings);
/// </code>
/// </example>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
public class RequiresPermissionAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RequiresPermissionAttribute"/> class.
    /// </summary>
    /// <param name="permission">The permission the request takes.</param>
    /// <param name="level">How much of the permission the request takes.</param>
    public RequiresPermissionAttribute(string permission, AccessLevel level)
    {
        // Matching stays All, and with a single access All and Any decide alike.
        Access = [new Access { Permission = permission, Level = level }];
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RequiresPermissionAttribute"/> class for work
    /// that takes more than one thing at once.
    /// </summary>
    /// <param name="accesses">
    /// The accesses the work takes, each written as text that <see cref="Authorization.Access"/>
    /// parses.
    /// </param>
    public RequiresPermissionAttribute(params string[] accesses)
    {
        ArgumentNullException.ThrowIfNull(accesses);
        // An empty list would let every grant through, since All over nothing is true.
        if (accesses.Length == 0)
        {
            throw new ArgumentException(
                "A command or a query that declares the access it takes names at least one.",
                nameof(accesses));
        }

        var parsed = new List<Access>();
        // Qualified in full because the Access property hides the type's name inside this class.
        // Text that Parse rejects fails when the attribute is read by reflection, not when it is
        // compiled.
        parsed.AddRange(accesses.Select(written => Jalronor.Sdk.Security.Authorization.Access.Parse(written, null)));
        Access = parsed;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RequiresPermissionAttribute"/> class from
    /// accesses that are not written as text.
    /// </summary>
    /// <param name="accesses">The accesses the work takes.</param>
    protected RequiresPermissionAttribute(IEnumerable<Access> accesses)
    {
        ArgumentNullException.ThrowIfNull(accesses);

        // Copied, so the sequence is enumerated once and later changes to it do not reach Access.
        var parsed = new List<Access>();
        parsed.AddRange(accesses);
        Access = parsed;

        // Checked on the copy, which keeps a one-shot sequence to a single pass. An empty list
        // would let every grant through.
        if (Access.Count == 0)
        {
            throw new ArgumentException(
                "A command or a query that declares the access it takes names at least one.",
                nameof(accesses));
        }
    }

    /// <summary>
    /// Gets what the request needs to do.
    /// </summary>
    public IReadOnlyList<Access> Access { get; }

    /// <summary>
    /// Gets how a grant is compared with <see cref="Access"/>.
    /// </summary>
    /// <remarks>
    /// <see cref="PermissionMatch.All"/> when every access is required, which is the default.
    /// <see cref="PermissionMatch.Any"/> only by saying so.
    /// </remarks>
    public PermissionMatch Matching { get; set; }

    /// <summary>
    /// Determines whether the grant allows what this declares it takes.
    /// </summary>
    /// <param name="granted">What the person actually holds.</param>
    /// <returns>true when the grant allows this work under <see cref="Matching"/>.</returns>
    public bool IsSatisfiedBy(AccessGrant granted)
    {
        ArgumentNullException.ThrowIfNull(granted);
        return Matching == PermissionMatch.Any
            ? Access.Any(granted.Allows)
            : Access.All(granted.Allows);
    }

    /// <summary>
    /// The accesses the grant does not allow, in the order they are declared.
    /// </summary>
    /// <param name="granted">What the person actually holds.</param>
    /// <returns>The empty list when the grant allows this work.</returns>
    /// <remarks>
    /// Under <see cref="PermissionMatch.All"/> this is the missing ones, which is what the refusal
    /// names. Under <see cref="PermissionMatch.Any"/>, where any one suffices, it is all of them.
    /// </remarks>
    public IReadOnlyList<Access> Missing(AccessGrant granted)
    {
        ArgumentNullException.ThrowIfNull(granted);
        // So an empty result always means allowed.
        if (IsSatisfiedBy(granted))
        {
            return [];
        }

        IReadOnlyList<Access> missing;
        if (Matching == PermissionMatch.Any)
        {
            // None is allowed here, or the grant would have satisfied it, so all are missing, and
            // the declared list itself is returned.
            missing = Access;
        }
        else
        {
            var lacking = new List<Access>();
            // Declared order is kept: a:Read and b:Write under All, with a grant allowing only the
            // first, gives [b:Write].
            lacking.AddRange(Access.Where(access => !granted.Allows(access)));
            missing = lacking;
        }

        return missing;
    }
}
