namespace Jalronor.Sdk.ApiClient.Apps;

/// <summary>The one way an app-scoped client (appcatalog, entitlements, billing) keeps one app's calls on its own stripe, and names it the only place that does.</summary>
internal static class AppScopedClient
{
    /// <summary>The app value a process acts for with none set: its lifecycle calls stripe the null rung, its unset registry value; the one place this reads on its own.</summary>
    internal const string? TheAppTheProcessIs = null;

    /// <summary>An unset app's stripe, and the one another app's key is not under.</summary>
    private const string TheAppTheProcessIsKeptUnder = "";

    /// <summary>Prepended to an app's identifier of one app's own: neither it nor the empty string is a code any other prepend can reach, so each app's calls take a breaker none of the others shares.</summary>
    private const string OfOneApp = "app:";

    /// <summary>The stripe a process whose lifecycle calls this client acts for keeps its app's calls under — the null rung when it acts for none.</summary>
    internal static string KeptUnder(string? app) => app is null ? TheAppTheProcessIsKeptUnder : OfOneApp + app;
}
