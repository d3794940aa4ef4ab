using BriroTor.Contracts.Settings;

namespace BriroTor.Ui;

/// <summary>
/// Renders the persisted theme/density preference onto a page root as
/// neutral CSS-variable hooks. <c>System</c> contributes nothing (the host
/// OS scheme decides); theme and density are orthogonal, so they may be
/// combined in one class list.
/// </summary>
public static class PageTheme
{
	/// <summary>A class marking a root that has not yet read the preference.</summary>
	public const string Pending = "theme-pending";

	/// <summary>
	/// Returns null rather than an empty string when neither theme nor density adds a class, so
	/// callers can omit the class attribute entirely.
	/// </summary>
	public static string? ClassOf(SettingsView settings)
	{
		ArgumentNullException.ThrowIfNull(settings);

		// System and any unlisted value fall to the empty case, leaving the host OS scheme in
		// charge.
		string[] themeClasses = settings.Theme switch
		{
			ThemePreference.Light => ["theme-light"],
			ThemePreference.Dark => ["theme-dark"],

			// Header-only theme: light CSS variables, with the color-only
			// .garvotec-header override scoped to this root only.
			ThemePreference.LightWithLightHeader => ["theme-light", "theme-light-header"],

			_ => []
		};

		string[] densityClasses = settings.Density == DensityPreference.Compact
			? ["density-compact"]
			: [];

		string[] classes =
		[
			.. themeClasses,
			.. densityClasses
		];

		// Example: LightHeader with Compact yields "theme-light theme-light-header
		// density-compact".
		return classes.Length == 0 ? null : string.Join(' ', classes);
	}
}
