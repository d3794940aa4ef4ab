// Stands in for MAUI Essentials' SecureStorage on Mac Catalyst (the keychain): the secrets are kept in a file in the app's home.
using System.Text.Json;
using Microsoft.Maui.Storage;

namespace Microsoft.MacCatalyst.Platform;

internal sealed class MacSecureStorage : ISecureStorage
{
    private readonly string _file;
    private readonly Lock _gate = new();

    public MacSecureStorage(string home)
    {
        // The keychain is stood in for by one JSON file of keys and values, which is read whole
        // and rewritten on each change.
        _file = Path.Combine(home, "keychain.json");
    }

    public Task<string?> GetAsync(string key)
    {
        lock (_gate)
            return Task.FromResult(Read().GetValueOrDefault(key));
    }

    public Task SetAsync(string key, string value)
    {
        lock (_gate)
        {
            var secrets = Read();
            secrets[key] = value;
            Write(secrets);
        }
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        lock (_gate)
        {
            var secrets = Read();
            if (!secrets.Remove(key))
                return false;
            Write(secrets);
            return true;
        }
    }

    public void RemoveAll()
    {
        lock (_gate)
            File.Delete(_file);
    }

    private Dictionary<string, string> Read() =>
        File.Exists(_file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_file)) ?? []
            : [];

    private void Write(Dictionary<string, string> secrets) =>
        File.WriteAllText(_file, JsonSerializer.Serialize(secrets));
}
