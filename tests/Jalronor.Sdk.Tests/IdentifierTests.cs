/*
 * Checks that a new tenant identifier round-trips through its canonical text and through
 * System.Text.Json with the identifier converter factory, where a null user is written as JSON
 * null. It also checks that braced GUID text, arbitrary text and a non-identifier JSON string are
 * all refused.
 */
using System.Text.Json;
using Jalronor.Sdk.Domain.Identifiers;

namespace Jalronor.Sdk.Tests;

public sealed class IdentifierTests
{
    private static readonly JsonSerializerOptions Json = new() { Converters = { new IdentifierJsonConverterFactory() } };

    private sealed record Holder(TenantId Tenant, UserId? User);

    [Fact]
    public void An_identifier_round_trips_through_its_canonical_text_and_json()
    {
        var tenant = Identifier.New<TenantId>();
        var text = tenant.ToCanonicalString();

        var json = JsonSerializer.Serialize(new Holder(tenant, null), Json);

        Assert.Equal(tenant, TenantId.Parse(text, null));
        Assert.Equal($$"""{"Tenant":"{{text}}","User":null}""", json);
        Assert.Equal(new Holder(tenant, null), JsonSerializer.Deserialize<Holder>(json, Json));
    }

    [Fact]
    public void Text_that_is_no_canonical_identifier_is_refused()
    {
        // A GUID in braces is not the canonical form, so TryParse returns false instead of
        // accepting it.
        Assert.False(Identifier.TryParse<UserId>("{0f8fad5b-d9cb-469f-a165-70867728950e}", out _));
        Assert.Throws<FormatException>(() => Identifier.Parse<UserId>("user"));
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<Holder>("""{"Tenant":"x"}""", Json));
    }
}
