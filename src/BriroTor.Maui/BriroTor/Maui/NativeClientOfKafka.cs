/*
 * Loads librdkafka from the app's base directory by calling the Kafka client's internal loader
 * through reflection, then marks the client's own static flag as initialized. Each reflective
 * lookup throws if the client's internals are not found.
 */
using System.IO;
using System.Reflection;
using Confluent.Kafka;

namespace BriroTor.Maui;

internal static class NativeClientOfKafka
{
    // The name of the library for macOS.
    private const string TheFile = "librdkafka.dylib";

    // The native library is searched at the directory of the executable.
    public static void Load()
    {
        string path = Path.Combine(AppContext.BaseDirectory, TheFile);

        Type type = typeof(Library).Assembly.GetType("Confluent.Kafka.Impl.Librdkafka")
            ?? throw new InvalidOperationException("The client of Kafka has no type 'Confluent.Kafka.Impl.Librdkafka'.");

        MethodInfo load = type.GetMethod("LoadOSXDelegates", BindingFlags.NonPublic | BindingFlags.Static)
            ?? throw new InvalidOperationException("The client of Kafka has no method 'LoadOSXDelegates'.");

        FieldInfo initialized = type.GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static)
            ?? throw new InvalidOperationException("The client of Kafka has no field 'isInitialized'.");

        // The library is already loaded; it is not loaded again.
        if (initialized.GetValue(null) is true)
        {
            return;
        }

        try
        {
            // Invoke wraps any failure of the loader in TargetInvocationException; the catch
            // rethrows its inner error with the path attached.
            load.Invoke(null, [path]);
        }
        catch (TargetInvocationException error) when (error.InnerException is not null)
        {
            throw new InvalidOperationException($"The native library of the client of Kafka could not be loaded from '{path}'.", error.InnerException);
        }

        // Set only after a successful load, so a failed call leaves the flag false and a later
        // call tries again.
        initialized.SetValue(null, true);
    }
}
