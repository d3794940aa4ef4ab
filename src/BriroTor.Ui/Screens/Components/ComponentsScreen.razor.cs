/*
 * Holds the static data for a component showcase screen: a set of theme variants, lists of CSS
 * custom property names grouped by colour, type, radius and shadow, and a short JSON sample split
 * into coloured tokens. Everything is read-only and shared by all instances, and Piece is the only
 * code that runs.
 */
namespace BriroTor.Ui.Screens.Components;

public sealed partial class ComponentsScreen
{
	/// <summary>
	/// Each theme's Class may hold several space-separated CSS class names, so "theme-light
	/// density-compact" applies both at once. Name holds a key string and Id a short identifier,
	/// and the entries keep this array order.
	/// </summary>
	private static readonly ThemeShown[] TheThemes =
	[
		new()
		{
			Class = "theme-light",
			Name = "Components_Light",
			Id = "light",
		},
		new()
		{
			Class = "theme-dark",
			Name = "Components_Dark",
			Id = "dark",
		},
		new()
		{
			Class = "theme-light theme-light-header",
			Name = "Components_LightWithLightHeader",
			Id = "light-header",
		},
		new()
		{
			Class = "theme-light density-compact",
			Name = "Components_Compact",
			Id = "compact",
		},
	];

	/// <summary>
	/// CSS custom property names kept with their leading "--". The trailing editor entries share
	/// their suffixes with the Kind values used in TheCode, for example "--editor-string" and
	/// "editor-string".
	/// </summary>
	private static readonly string[] TheColours =
	[
		"--surface-main",
		"--surface-secondary",
		"--surface-header",
		"--surface-tooltip",
		"--surface-notification",
		"--line",
		"--surface-popup",
		"--popup-border",
		"--popup-footer-fill",
		"--alert-border",
		"--control-border",
		"--control-border-hover",
		"--control-border-pressed",
		"--control-border-disabled",
		"--field-fill",
		"--field-fill-disabled",
		"--control-fill-disabled",
		"--segment-selected-fill",
		"--segment-selected-border",
		"--separator",
		"--selection-active",
		"--selection-inactive",
		"--text-primary",
		"--text-secondary",
		"--text-hint",
		"--text-disabled",
		"--text-disabled-control",
		"--text-status",
		"--text-status-chosen",
		"--text-status-pressed",
		"--text-on-action",
		"--text-on-header",
		"--text-on-notification",
		"--action",
		"--action-hover",
		"--action-pressed",
		"--focus",
		"--focus-segmented",
		"--link",
		"--link-on-dark",
		"--error-border",
		"--error-border-focus",
		"--error-text",
		"--error-fill",
		"--validation-error-border",
		"--text-on-validation",
		"--banner-info-fill",
		"--banner-info-border",
		"--banner-error-fill",
		"--banner-error-border",
		"--banner-warning-fill",
		"--banner-warning-border",
		"--banner-success-fill",
		"--banner-success-border",
		"--success",
		"--warning-icon",
		"--toolbar-hover",
		"--toolbar-pressed",
		"--toolbar-search-separator",
		"--notification-hover",
		"--notification-pressed",
		"--notification-button-border",
		"--text-on-notification-button",
		"--stripe-selected-hover",
		"--header-hover",
		"--scrollbar",
		"--scrollbar-hover",
		"--editor-text",
		"--editor-keyword",
		"--editor-string",
		"--editor-number",
		"--editor-comment",
		"--editor-metadata",
		"--editor-constant",
		"--editor-error",
	];

	/// <summary>
	/// Typography property names, in the same "--" form as the colour list.
	/// </summary>
	private static readonly string[] TheTypes =
	[
		"--type-h1",
		"--type-h2",
		"--type-default",
		"--type-default-semibold",
		"--type-paragraph",
		"--type-medium",
		"--type-medium-semibold",
		"--type-editor",
		"--type-editor-small",
	];

	/// <summary>
	/// Corner radius property names, in the same "--" form.
	/// </summary>
	private static readonly string[] TheRadii =
	[
		"--radius-2",
		"--radius-3",
		"--radius-control",
		"--radius-stripe",
		"--radius-overlay",
	];

	/// <summary>
	/// Shadow property names, in the same "--" form.
	/// </summary>
	private static readonly string[] TheShadows =
	[
		"--shadow-dialog",
		"--shadow-popup",
		"--shadow-tooltip",
		"--shadow-notification",
	];

	/// <summary>
	/// Each inner array is one line of a small JSON object split into tokens. Joining a line's Text
	/// values in order rebuilds it, so the second line gives `  "orderId": "A-1042",`. Only the
	/// "coupon" line lacks a trailing comma, which keeps the six lines valid JSON.
	/// </summary>
	private static readonly CodePiece[][] TheCode =
	[
		[
			Piece("editor-text", "{"),
		],
		[
			Piece("editor-text", "  "),
			Piece("editor-constant", "\"orderId\""),
			Piece("editor-text", ": "),
			Piece("editor-string", "\"A-1042\""),
			Piece("editor-text", ","),
		],
		[
			Piece("editor-text", "  "),
			Piece("editor-constant", "\"quantity\""),
			Piece("editor-text", ": "),
			Piece("editor-number", "3"),
			Piece("editor-text", ","),
		],
		[
			Piece("editor-text", "  "),
			Piece("editor-constant", "\"paid\""),
			Piece("editor-text", ": "),
			Piece("editor-keyword", "true"),
			Piece("editor-text", ","),
		],
		[
			Piece("editor-text", "  "),
			Piece("editor-constant", "\"coupon\""),
			Piece("editor-text", ": "),
			Piece("editor-keyword", "null"),
		],
		[
			Piece("editor-text", "}"),
		],
	];

	/// <summary>
	/// Wraps a kind and text into one CodePiece without checking either, so any kind string is
	/// stored as given.
	/// </summary>
	private static CodePiece Piece(string kind, string text) =>
		new()
		{
			Kind = kind,
			Text = text,
		};
}
