/*
 * Selects which data folder MauiAppDataFolder uses when running on Mac Catalyst.
 */
namespace Jalronor.Sdk.Desktop.Maui.Storage;

public enum MacCatalystAppDataFolder
{
    AsGiven,
    ApplicationSupport
}
