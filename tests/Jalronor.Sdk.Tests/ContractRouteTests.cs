/*
 * Checks three route and naming helpers against literal results. File links drop milliseconds and
 * escape the signature. Entitlement names are built from the enum's product and member. Checkout
 * routes trim the product and escape it into one segment.
 */
using Jalronor.Sdk.Billing.Contracts;
using Jalronor.Sdk.Entitlements.Contracts;
using Jalronor.Sdk.Storage.Contracts;

namespace Jalronor.Sdk.Tests;

public class ContractRouteTests
{
    private enum NotesPlan { ReadPlan, Notes }

    [Fact]
    public void A_signed_file_link_carries_whole_seconds_and_an_escaped_signature()
    {
        // 1_700_000_000_900 ms becomes expires=1700000000, with the 900 ms truncated; the '+' and
        // '/' in the signature become %2B and %2F.
        var link = StorageLinkRoutes.FileOf("a/b.txt", DateTimeOffset.FromUnixTimeMilliseconds(1_700_000_000_900), "x+y/z");

        Assert.Equal("/storage/files/a/b.txt?expires=1700000000&signature=x%2By%2Fz", link);
    }

    [Fact]
    public void An_entitlement_is_named_after_its_product_and_member()
    {
        Assert.Equal("notes.read_plan", EntitlementNaming.Of(NotesPlan.ReadPlan));
        Assert.Equal("notes", EntitlementNaming.Of(NotesPlan.Notes));
        // 7 is not a defined NotesPlan member, so naming it throws.
        Assert.Throws<ArgumentException>(() => EntitlementNaming.Of((NotesPlan)7));
    }

    [Fact]
    public void A_subscription_route_keeps_the_product_one_trimmed_segment()
    {
        Assert.Equal("/billing/subscriptions/a%2Fb/checkout", BillingRoutes.CheckoutOf(" a/b "));
        Assert.Throws<ArgumentException>(() => BillingRoutes.CheckoutOf("  "));
    }
}
