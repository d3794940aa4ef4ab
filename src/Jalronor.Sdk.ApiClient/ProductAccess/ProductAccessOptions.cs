namespace Jalronor.Sdk.ApiClient.ProductAccess;

/// <summary>configuration for a product signing its holder in: which product it is and which feature the holder must be entitled to</summary>
public sealed class ProductAccessOptions
{
    /// <summary>the code name the product is entitled under; empty until the product says</summary>
    public string Product { get; set; } = string.Empty;

    /// <summary>the feature the holder must be entitled to for the product to let them in</summary>
    public string Feature { get; set; } = string.Empty;
}
