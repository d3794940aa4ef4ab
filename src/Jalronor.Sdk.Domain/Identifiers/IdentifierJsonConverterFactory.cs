/*
 * Lets System.Text.Json carry any self-typed IIdentifier as its canonical Guid string, both as a
 * value and as a dictionary key. CanConvert accepts a type only when it names itself as the
 * interface's argument, and CreateConverter then builds the closed IdentifierConverter that reads
 * and writes through Identifier.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Jalronor.Sdk.Domain.Identifiers;

/// <summary>
/// Writes every typed identifier as its canonical string, and reads it back from one.
/// </summary>
public sealed class IdentifierJsonConverterFactory : JsonConverterFactory
{
    public override bool CanConvert(Type typeToConvert) =>
        typeToConvert.GetInterfaces().Any(type =>
            type.IsGenericType
            && type.GetGenericTypeDefinition() == typeof(IIdentifier<>)
            && type.GetGenericArguments()[0] == typeToConvert);

    public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) =>
        (JsonConverter)Activator.CreateInstance(typeof(IdentifierConverter<>).MakeGenericType(typeToConvert))!;

    private sealed class IdentifierConverter<T> : JsonConverter<T>
        where T : IIdentifier<T>
    {
        /// <summary>
        /// A null token or any text not in hyphenated Guid form fails TryParse and becomes a
        /// JsonException.
        /// </summary>
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            Identifier.TryParse<T>(reader.GetString(), out var id)
                ? id
                : throw new JsonException($"Expected a {typeof(T).Name} in its canonical form.");

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) =>
            writer.WriteStringValue(value.ToCanonicalString());

        /// <summary>
        /// Keys go through Read, so a key that is not canonical fails the same way.
        /// </summary>
        public override T ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            Read(ref reader, typeToConvert, options);

        public override void WriteAsPropertyName(Utf8JsonWriter writer, T value, JsonSerializerOptions options) =>
            writer.WritePropertyName(value.ToCanonicalString());
    }
}
