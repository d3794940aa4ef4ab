namespace Jalronor.Sdk.ApiClient.Serialization;

using System.Text.Json;
using System.Text.Json.Serialization;
using Jalronor.Sdk.Domain.Identifiers;

/// <summary>The serializer options for the wire: the web defaults with camel-case names, plus the converter that writes identifiers in their canonical form.</summary>
public static class ApiClientSerialization
{
    private static JsonSerializerOptions ReadOnly(JsonSerializerOptions options)
    {
        // This freezes the shared options so they cannot be changed later. Filling in the default
        // resolver is needed because freezing options that have no resolver throws.
        options.MakeReadOnly(populateMissingResolver: true);

        return options;
    }

    public static JsonSerializerOptions Json { get; } = ReadOnly(
        new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            Converters = { new IdentifierJsonConverterFactory() },
        });
}
