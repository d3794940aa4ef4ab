using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// The app's contribution to settings: the options it declares itself, and the options it names
/// only to say why it leaves them out. The scanner reads both kinds off the same list, so one
/// line in the host states a definition and the no less important decision to keep from this
/// service's documentation a setting it neither declares nor needs.
/// </summary>
public sealed class AppSettingsComposition
{
    /// <summary>
    /// Holds definitions in the order Define accepted them, including those derived from a
    /// section's properties, which land in property order at the point the section was declared.
    /// </summary>
    private readonly List<SettingDefinition> _declared = [];
    private readonly List<string> _excluded = [];
    private readonly List<(Type Options, string Section)> _sections = [];

    /// <summary>The options the app declares itself, in the order they were declared, earlier declarations first.</summary>
    public IReadOnlyList<SettingDefinition> Declared => _declared;

    /// <summary>
    /// The sections and properties that look like settings but are excluded by design, each as the
    /// configuration path spells it. The scanner reads them off the same list the declarations
    /// come from, so a setting is accounted for once: declared, or kept out here instead.
    /// </summary>
    public IReadOnlyList<string> Excluded => _excluded;

    /// <summary>Every options type declared as a whole section and the section it is bound under.</summary>
    internal IReadOnlyList<(Type Options, string Section)> Sections => _sections;

    /// <summary>
    /// Declares one setting by its definition alone: an option read straight with
    /// <c>IConfiguration</c>, a choice of providers, or any setting no options type declares.
    /// </summary>
    public AppSettingsComposition Define(SettingDefinition definition)
    {
        ArgumentNullException.ThrowIfNull(definition);
        // Display name and description must pass SettingText.IsAKey, or the definition is rejected
        // as text written out. A section's settings take both from SettingText by their key, so
        // they meet this check too.
        if (!SettingText.IsAKey(definition.DisplayName))
            throw SettingTextException.OfTextWrittenOut(definition.Key, nameof(definition.DisplayName), definition.DisplayName);
        if (!SettingText.IsAKey(definition.Description))
            throw SettingTextException.OfTextWrittenOut(definition.Key, nameof(definition.Description), definition.Description);
        // A generated setting must be a secret and carry no default. A secret never carries a
        // default, generated or not.
        if (definition is { Generated: true, Kind: not AppSettingKind.Secret })
            throw SettingDefinitionException.OfADrawnSettingThatIsNotSealed(definition.Key);
        if (definition is { Generated: true, DefaultValue: not null })
            throw SettingDefinitionException.OfADrawnSettingCarryingADefault(definition.Key);
        if (definition is { Kind: AppSettingKind.Secret, DefaultValue: not null })
            throw SettingDefinitionException.OfASealedSettingCarryingADefault(definition.Key);
        // A default and a development value exclude each other: the setting either has a value
        // everywhere or only in Development.
        if (definition is { DefaultValue: not null, DevelopmentValue: not null })
            throw SettingDefinitionException.OfASettingCarryingADefaultAndAValueOfDevelopment(definition.Key);
        // Matches only an empty list, not null. AllowedValues starts empty, so a Choice declared
        // without values, or derived from an enum with no members, is rejected.
        if (definition is { Format: SettingFormat.Choice, AllowedValues: { Count: 0 } })
            throw SettingDefinitionException.OfAChoiceThatAllowsNothing(definition.Key);
        // A list must name its item's form, and that form cannot itself be List, so lists never
        // nest.
        if (definition.Format == SettingFormat.List && definition.ItemFormat is null or SettingFormat.List)
            throw SettingDefinitionException.OfAListThatSaysNothingOfItsItems(definition.Key);
        if (definition.Format != SettingFormat.List && definition.ItemFormat is not null)
            throw SettingDefinitionException.OfTheShapeOfAnItemOnWhatIsNoList(definition.Key, definition.Format);

        // Added only once every check has passed, so a rejected definition leaves the list
        // unchanged.
        _declared.Add(definition);
        return this;
    }

    /// <summary>
    /// Declares one options type as a whole section, the alternative to stating each of its
    /// settings with <c>Define</c>. Its settings are derived from its properties: the metadata may
    /// word, mark and supply values, but nothing is repeated, so two declarations cannot drift
    /// apart. A value the framework already carries, one read straight with <c>IConfiguration</c>,
    /// a provider, or a setting a type declared without the metadata stands in for is advertised
    /// through <c>Define</c> beside the section instead.
    /// </summary>
    public AppSettingsComposition Define<TOptions>(string section) where TOptions : class
    {
        // The section prefixes every derived key, so a blank one would give keys such as ":Url".
        ArgumentException.ThrowIfNullOrWhiteSpace(section);
        var declared = typeof(TOptions).GetCustomAttribute<SettingAttribute>();
        // An excluded type records only its section path and adds nothing to Sections, so no
        // setting beneath it is derived.
        if (declared is { Excluded: true })
        {
            // The whole section outside the interface, the options type and all of its sections:
            // were any declared, the ones declared would still produce advertisement for values
            // nothing holds.
            _excluded.Add(section);
            return this;
        }

        // Recorded before its properties are derived. A throw partway leaves this entry and the
        // settings already derived in place.
        _sections.Add((typeof(TOptions), section));
        DefineSection(typeof(TOptions), section, SettingTextResource.Of(typeof(TOptions)), []);
        return this;
    }

    /// <summary>
    /// Derives an options type's settings from its properties, a section in the middle of them by
    /// recursion. A section that holds itself, directly or through one of its own, is rejected,
    /// the recursion that would otherwise never end.
    /// </summary>
    private void DefineSection(Type options, string section, SettingTextResource resource, IReadOnlyList<Type> enclosing)
    {
        // Only public read-write instance properties without indexers count. A get-only property
        // is neither declared nor excluded. An init accessor counts as writable.
        foreach (var property in options.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                                        .Where(property => property is { CanRead: true, CanWrite: true } && property.GetIndexParameters().Length == 0))
        {
            var declared = property.GetCustomAttribute<SettingAttribute>();
            // For example, section "Quotes" and property "Retry" give "Quotes:Retry", and a nested
            // "Count" gives "Quotes:Retry:Count".
            var key = $"{section}:{property.Name}";
            if (declared is { Excluded: true })
            {
                // Recorded before the type is inspected, so an excluded property of any type, even
                // one no branch below accepts, never throws.
                _excluded.Add(key);
                continue;
            }

            // Reads int? as int, so a nullable scalar gets the same format and enum names as its
            // underlying type.
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            // Order matters. string and Uri are checked as single values first, because string is
            // a sequence of chars and Uri is a class. A list of classes, or a dictionary, reaches
            // the last branch and throws.
            if (HoldsOneValue(type))
                Define(DefinitionOf(property, key, type, declared, resource));
            else if (ItemOfAList(type) is { } item && HoldsOneValue(item))
                Define(ListDefinitionOf(property, key, item, declared, resource));
            else if (HoldsASectionOfItsOwn(type))
            {
                // enclosing holds the outer types and options the current one. For example, A
                // holding B holding A finds A in enclosing while B is read.
                if (enclosing.Contains(type) || type == options)
                    throw SettingDefinitionException.OfASectionThatHoldsItself(key, property.PropertyType);
                // An excluded nested type is recorded under the property's full path, not its own
                // section.
                if (type.GetCustomAttribute<SettingAttribute>() is { Excluded: true })
                {
                    _excluded.Add(key);
                    continue;
                }

                // The outer resource is passed down, so nested settings are worded by the
                // outermost options type.
                DefineSection(type, key, resource, [.. enclosing, options]);
            }
            else
                throw SettingDefinitionException.OfAPropertyThatIsNoSingleKey(key, property.PropertyType);
        }
    }

    /// <summary>
    /// One element of a sequence, where the metadata may not set its form: the framework carries a
    /// sequence the one way, as the value of its element type repeated under the key, so a form it
    /// stated would be a promise the binding never held.
    /// </summary>
    private static SettingDefinition ListDefinitionOf(System.Reflection.PropertyInfo property, string key, Type item, SettingAttribute? declared, SettingTextResource resource) =>
        DefinitionOf(property, key, item, declared, resource) with
        {
            Format = SettingFormat.List,
            ItemFormat = declared?.DeclaredItemFormat ?? FormatOf(item),
        };

    /// <summary>
    /// One definition for one property and the metadata it was declared with, shared by a section
    /// property read as itself and one read as an element of a sequence.
    /// </summary>
    private static SettingDefinition DefinitionOf(System.Reflection.PropertyInfo property, string key, Type type, SettingAttribute? declared, SettingTextResource resource) =>
        new()
        {
            Key = key,
            Kind = declared?.Kind ?? AppSettingKind.Plain,
            Required = declared?.DeclaredRequired ?? property.GetCustomAttribute<RequiredAttribute>() is not null,
            DisplayName = SettingText.DisplayNameOf(key),
            Description = SettingText.DescriptionOf(key),
            Resource = resource,
            Format = declared?.DeclaredFormat ?? FormatOf(type),
            AllowedValues = AllowedValuesOf(type, declared),
            DefaultValue = declared?.DefaultValue,
            DevelopmentValue = declared?.DevelopmentValue,
            Generated = declared?.Generated ?? false,
        };

    /// <summary>The one scalar an options property carries, where it must be held under one key.</summary>
    private static bool HoldsOneValue(Type type) =>
        type == typeof(string)
        || type == typeof(bool)
        || type == typeof(Uri)
        || type == typeof(TimeSpan)
        || type.IsEnum
        || Numbers.Contains(type);

    /// <summary>The element a property a sequence of values would read, and null where it is no sequence.</summary>
    private static Type? ItemOfAList(Type type)
    {
        // string implements IEnumerable<char>. Returning null stops it from being read as a list
        // of chars.
        if (type == typeof(string))
            return null;
        // IEnumerable<T> itself is not among its own GetInterfaces, hence the separate test.
        // Otherwise the first IEnumerable<> in GetInterfaces order is taken.
        var sequence = type is { IsInterface: true, IsGenericType: true } && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? type : Array.Find(type.GetInterfaces(), implemented => implemented is { IsGenericType: true } && implemented.GetGenericTypeDefinition() == typeof(IEnumerable<>));
        return sequence?.GetGenericArguments()[0];
    }

    /// <summary>A class left to be split up into its own properties, save a string or a sequence, which its elements split up in their turn.</summary>
    private static bool HoldsASectionOfItsOwn(Type type) =>
        type is not null && type.IsClass && !type.IsArray && !typeof(System.Collections.IEnumerable).IsAssignableFrom(type);

    /// <summary>The form the property's own type carries.</summary>
    private static SettingFormat FormatOf(Type type) =>
        type == typeof(bool) ? SettingFormat.Boolean
        : type == typeof(Uri) ? SettingFormat.Url
        : type == typeof(TimeSpan) ? SettingFormat.Duration
        : type.IsEnum ? SettingFormat.Choice
        : Numbers.Contains(type) ? SettingFormat.Number
        : SettingFormat.Text;

    /// <summary>The metadata's declared AllowedValues where it made any, otherwise the values a choice's own enumeration carries.</summary>
    private static IReadOnlyList<string> AllowedValuesOf(Type type, SettingAttribute? declared) =>
        declared is { AllowedValues.Length: > 0 } attribute
            ? [.. attribute.AllowedValues]
            : type.IsEnum ? [.. Enum.GetNames(type)] : [];

    /// <summary>The number's types, an integer and a fraction alike.</summary>
    private static readonly HashSet<Type> Numbers =
    [
        typeof(byte), typeof(sbyte), typeof(short), typeof(ushort),
        typeof(int), typeof(uint), typeof(long), typeof(ulong),
        typeof(decimal), typeof(double), typeof(float),
    ];
}
