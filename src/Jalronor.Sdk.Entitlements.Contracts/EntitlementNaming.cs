using System.Globalization;
using System.Reflection;
using System.Text;

namespace Jalronor.Sdk.Entitlements.Contracts;

/// <summary>
/// Turns the application's enums into the names entitlements are written and matched under, so a
/// feature enum is the only place a name lives.
/// </summary>
/// <remarks>
/// An enum declared as <c>Jalronor.Sdk.Web.TenantPlanEntitlements+Notes.ReadPlan</c> under the
/// <c>Notes</c> product becomes <c>notes.read_plan</c>. <c>Read</c> and <c>Write</c> are each
/// declared twice, and a flat name would let them collide. The declaring type's name goes first,
/// then the member's.
/// </remarks>
public static class EntitlementNaming
{
    /// <summary>
    /// Splits a product, a plan or a role from what it does.
    /// </summary>
    public const char Separator = '.';

    // Written as strings rather than as the attribute's type, so this package does not have to know
    // where the SDK keeps it. The name is what the attribute is called, whatever it lives in.
    private const string DescribesAttribute = "DescribesAttribute";
    /// <summary>
    /// Only named arguments are searched, so the attribute's property has to be called exactly Name
    /// and set as Name = ...; a value passed through its constructor is not read.
    /// </summary>
    private const string NameArgument = "Name";

    /// <summary>
    /// The name a member of an application enum goes by.
    /// </summary>
    /// <remarks>
    /// A member the enum does not have is an argument error.
    /// </remarks>
    public static string Of<TEnum>(TEnum member) where TEnum : struct, Enum
    {
        // A value that is not a single declared member, such as an undefined number or a
        // combination of flags, prints as digits or as a comma-separated list. It then finds no
        // field and ends in the exception below.
        var field = typeof(TEnum).GetField(member.ToString(), BindingFlags.Public | BindingFlags.Static);

        return field is not null
            ? Of(field)
            : throw new ArgumentException($"'{member}' is no member of the enum '{typeof(TEnum).Name}', so nothing is written under it.", nameof(member));
    }

    /// <summary>
    /// The product a plan enum belongs to, by the same name its permissions use.
    /// </summary>
    /// <remarks>
    /// The plan enum is named for the product it describes and then for what it is, so the product's
    /// own name is enough and nothing has to be stated twice.
    /// </remarks>
    public static string ProductOf<TPlan>() where TPlan : struct, Enum
        => ProductOf(typeof(TPlan));

    /// <inheritdoc cref="ProductOf{TPlan}()"/>
    public static string ProductOf(Type plans)
    {
        ArgumentNullException.ThrowIfNull(plans);

        // A type named NotesPlan loses its Plan suffix and comes out as notes.
        return SnakeCase(WithoutRoleSuffix(plans.Name));
    }

    /// <summary>
    /// The name an enum member is written and matched under.
    /// </summary>
    /// <remarks>
    /// The <c>Name</c> its describing attribute gives it when it has one, and the member name under
    /// its declaring type's otherwise.
    /// </remarks>
    public static string Of(FieldInfo member)
    {
        ArgumentNullException.ThrowIfNull(member);

        // A name the enum spells out wins over its member's name.
        var explicitName = ExplicitNameOf(member);

        if (explicitName is not null)
        {
            return explicitName;
        }

        var product = SnakeCase(WithoutRoleSuffix(member.DeclaringType!.Name));
        var feature = SnakeCase(member.Name);

        // A member that repeats its enum's name stands alone, so Notes under Notes is notes and
        // not notes.notes. An enum whose name snake-cases to nothing leaves the bare member name.
        return product.Length is 0 || string.Equals(product, feature, StringComparison.Ordinal)
            ? feature
            : $"{product}{Separator}{feature}";
    }

    // The first non-blank Name set on a describing attribute of the member, if any.
    private static string? ExplicitNameOf(FieldInfo member)
    {
        return member.CustomAttributes
            .Where(attribute => string.Equals(attribute.AttributeType.Name, DescribesAttribute, StringComparison.Ordinal))
            .SelectMany(attribute => attribute.NamedArguments)
            .Where(argument => string.Equals(argument.MemberName, NameArgument, StringComparison.Ordinal))
            .Select(argument => argument.TypedValue.Value as string)
            .FirstOrDefault(name => !string.IsNullOrWhiteSpace(name));
    }

    private static string WithoutRoleSuffix(string declaring)
    {
        foreach (var suffix in RoleSuffixes)
        {
            // The name must be longer than the suffix, so an enum called just Plan keeps its name
            // instead of becoming empty.
            if (declaring.Length > suffix.Length && declaring.EndsWith(suffix, StringComparison.Ordinal))
            {
                return declaring[..^suffix.Length];
            }
        }

        return declaring;
    }

    // PascalCase to snake_case: an underscore before an upper-case letter that starts a word, so
    // "ApiKeys", "APIKeys" and "apiKeys" all come out as api_keys.
    private static string SnakeCase(string name)
    {
        var written = new StringBuilder(name.Length + 4);

        for (var index = 0; index < name.Length; index++)
        {
            var character = name[index];

            // An underscore already in the name counts as a word break and merges with any
            // separator next to it, so Read__All becomes read_all.
            if (character is '_')
            {
                Separate(written);

                continue;
            }

            if (char.IsUpper(character) && index > 0 && StartsAWord(name, index))
            {
                Separate(written);
            }

            // Invariant culture keeps the lower-casing the same whatever culture the process runs
            // under.
            written.Append(char.ToLower(character, CultureInfo.InvariantCulture));
        }

        // Drops the separator that a trailing underscore in the name leaves behind.
        return written.ToString().Trim('_');
    }

    // An upper-case letter opens a word when the letter before it is not upper-case, or when it
    // ends a run of capitals and a lower-case letter follows.
    private static bool StartsAWord(string name, int index)
        => !char.IsUpper(name[index - 1]) || index + 1 < name.Length && char.IsLower(name[index + 1]);

    // One separator, not a run of them, and none at the start.
    private static void Separate(StringBuilder written)
    {
        if (written.Length > 0 && written[^1] is not '_')
        {
            written.Append('_');
        }
    }

    // Only the first that matches is stripped, so a name loses at most one word to it.
    private static readonly string[] RoleSuffixes = ["Permission", "Feature", "Plan", "Role"];
}
