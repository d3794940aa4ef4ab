/*
 * Immutable records for a page of invoices and a single invoice: a page holds invoices, each
 * invoice holds its lines, and ToString gives a short summary instead of every field.
 */
using System.Text.Json.Serialization;

namespace Jalronor.Sdk.Billing.Contracts;

/// <summary>Paginated list of invoices for an account.</summary>
public sealed record InvoicesResponse
{
	/// <summary>
	/// Defaults to empty, so a page built without invoices is never null.
	/// </summary>
	public IReadOnlyList<InvoiceResponse> Invoices { get; init; } = [];

	public required int Page { get; init; }

	public required int Size { get; init; }

	/// <summary>
	/// With three invoices on page 2 this prints Page = 2, Invoices = 3.
	/// </summary>
	public override string ToString() => $"{nameof(InvoicesResponse)} {{ {nameof(Page)} = {Page}, {nameof(Invoices)} = {Invoices.Count} }}";
}

/// <summary>A single invoice.</summary>
public sealed record InvoiceResponse
{
	public required Guid Id { get; init; }

	public required string Number { get; init; }

	public required string Status { get; init; }

	public required long TotalInCents { get; init; }

	public required string Currency { get; init; }

	public required DateTimeOffset PeriodStart { get; init; }

	public required DateTimeOffset PeriodEnd { get; init; }

	public required DateTimeOffset IssuedOn { get; init; }

	public required DateTimeOffset DueOn { get; init; }

	public DateTimeOffset? PaidOn { get; init; }

	public IReadOnlyList<InvoiceLineResponse> Lines { get; init; } = [];

	public override string ToString() => $"{nameof(InvoiceResponse)} {{ {nameof(Number)} = {Number} }}";
}
