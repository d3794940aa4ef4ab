/*
 * Single-method contract that turns an address string into another string.
 */
namespace Jalronor.Sdk.ApiClient.Addresses;

public interface IApiAddresses
{
    string Resolve(string address);
}
