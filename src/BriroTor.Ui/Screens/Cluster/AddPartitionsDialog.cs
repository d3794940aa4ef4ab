using System.Globalization;
using Jalronor.Sdk.Application.Dispatching;
using BriroTor.Application.Topics;
using BriroTor.Ui.Components.Forms;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;
using BriroTor.Ui.Primitives.Inputs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Cluster;

/// <summary>
/// <para>Adds partitions to a topic: dispatches
/// <see cref="AddPartitions"/> with the stated total.</para>
/// </summary>
public sealed class AddPartitionsDialog : ComponentBase
{
	[Parameter, EditorRequired]
	public required Guid ConnectionId { get; set; }
	[Parameter, EditorRequired]
	public required string Topic { get; set; }
	[Parameter, EditorRequired]
	public required int Partitions { get; set; }
	[Parameter]
	public EventCallback<int> OnAdded { get; set; }
	[Parameter]
	public EventCallback OnCancel { get; set; }

	[Inject]
	private IDispatcher? Dispatcher { get; set; }
	[Inject]
	private IStringLocalizer<AddPartitionsDialog>? Text { get; set; }
	[Inject]
	private IStringLocalizer<Ui.Components.Connections.RefusalMessage>? Refusals { get; set; }

	/// <summary>
	/// Each dialog gets its own id, so the label's For matches this field even when two dialogs are
	/// open at once.
	/// </summary>
	private readonly string _id =
		$"add-partitions-{Guid.NewGuid():N}";
	private string _total = string.Empty;
	private bool _adding;
	/// <summary>
	/// <para>The refusal that named the stated total. The two others name no written field,
	/// so each takes its line from <see cref="Refusal"/> and is never shown beside the total.</para>
	/// </summary>
	private BriroTor.Contracts.Topics.TopicRefusal? _refused;
	private BriroTor.Contracts.Topics.TopicRefusal? _aboutNone;
	private BriroTor.Contracts.Clusters.ClusterRefusal? _clusterRefusal;
	private bool _focusTotal;
	private TextField? _totalField;

	/// <summary>
	/// Shared by the label's For and the field's id; the two must stay equal for the label to point
	/// at the field.
	/// </summary>
	private string TheTotal => _id + "-total";

	/// <summary>
	/// <para>The current count: what <see cref="_total"/> must clear to mean an increase.</para>
	/// </summary>
	private string Today => Partitions == 1
		? Text!["AddPartitionsDialog_CurrentOne"]
		: Text!["AddPartitionsDialog_Current", Partitions.ToString("N0", CultureInfo.CurrentCulture)];

	/// <summary>
	/// <para>The footer line for a refusal that names no written field, or nothing when
	/// there is none. A cluster refusal comes first.</para>
	/// </summary>
	private string? Refusal
	{
		get
		{
			// A cluster refusal hides any topic refusal, since only one footer line is shown.
			if (_clusterRefusal is not null)
			{
				return Ui.Components.Connections.RefusalMessage.Worded(Refusals!, _clusterRefusal);
			}

			if (_aboutNone is null)
			{
				return null;
			}

			// Reasons with no line of their own fall to the general wording, which carries the
			// refusal's detail.
			return _aboutNone.Reason switch
			{
				BriroTor.Contracts.Topics.TopicRefusalReason.Internal =>
					Text!["AddPartitionsDialog_Internal"].Value,
				BriroTor.Contracts.Topics.TopicRefusalReason.Gone =>
					Text!["AddPartitionsDialog_Gone", Topic].Value,
				BriroTor.Contracts.Topics.TopicRefusalReason.PolicyViolation =>
					Text!["AddPartitionsDialog_PolicyViolation", _aboutNone.Detail].Value,
				_ => Text!["AddPartitionsDialog_Refused", _aboutNone.Detail].Value
			};
		}
	}

	/// <remarks>
	/// <para>The stated total starts one more than today.</para>
	/// </remarks>
	protected override void OnInitialized() =>
		_total = (Partitions + 1).
			ToString(CultureInfo.InvariantCulture);

	/// <summary>
	/// <para>Moves the typing caret to the stated total once the dialog has rendered
	/// after a refusal about that total.</para>
	/// </summary>
	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		// The flag clears before focusing, so later renders do not pull the caret back while the
		// operator types elsewhere.
		if (_focusTotal && _totalField is not null)
		{
			_focusTotal = false;
			await _totalField.FocusAsync();
		}
	}

	/// <summary>
	/// <para>The number a partition count field holds. Zero when it holds no count: the
	/// dispatcher refuses that, and the screen says so, without a second rule here to disagree.</para>
	/// </summary>
	private static int NumberOf(string written) =>
		int.TryParse(
			written,
			NumberStyles.None,
			CultureInfo.InvariantCulture,
			out var partitions)
			? partitions
			: 0;

	/// <summary>
	/// <para>The field message for a refusal about the stated total, or nothing when that total
	/// was never refused about. Kept apart from <see cref="Refusal"/>: a refusal that names no
	/// field must not mark the total.</para>
	/// </summary>
	private string? ErrorOf(BriroTor.Contracts.Topics.TopicRefusal? refusal) =>
		refusal?.Reason switch
		{
			BriroTor.Contracts.Topics.TopicRefusalReason.PartitionsNotIncreased =>
				Text!["AddPartitionsDialog_NotIncreased", refusal.Detail].Value,
			BriroTor.Contracts.Topics.TopicRefusalReason.PartitionsOutOfRange =>
				Text!["AddPartitionsDialog_OutOfRange"].Value,
			BriroTor.Contracts.Topics.TopicRefusalReason.PartitionsInvalid =>
				Text!["AddPartitionsDialog_Invalid", refusal.Detail].Value,
			_ => null
		};

	/// <summary>
	/// <para>Remembers <paramref name="value"/> as what the stated total reads, and lets it be
	/// judged afresh: a refusal about what it read before says nothing about this.</para>
	/// </summary>
	private void Type(string value)
	{
		_total = value;
		// Only the field's own refusal clears on typing; a footer refusal stays until the next
		// submit.
		_refused = null;
	}

	/// <summary>
	/// <para>Adds the stated partitions. Reports the count the cluster now holds by
	/// <see cref="OnAdded"/>, and keeps what was refused to be shown.</para>
	/// </summary>
	private async Task AddAsync()
	{
		// A second submit while one is in flight returns here, so only one request runs at a time;
		// the primary button is also disabled while adding.
		if (_adding)
		{
			return;
		}

		// All three refusals clear before sending, so a line left from an earlier attempt never
		// shows beside the new answer.
		_adding = true;
		_refused = null;
		_aboutNone = null;
		_clusterRefusal = null;

		try
		{
			var answer = await Dispatcher!.SendAsync(
				new AddPartitions(
					ConnectionId,
					Topic,
					NumberOf(_total)));
			// A cluster refusal is kept even when a topic refusal also comes back; the footer line
			// prefers it.
			_clusterRefusal = answer.Refusal;

			var refused = answer.Refused;
			if (refused is not null)
			{
				// Only a refusal naming the partition count marks the field and takes the caret;
				// any other topic refusal goes to the footer.
				if (refused.Field is BriroTor.Contracts.Topics.TopicField.Partitions)
				{
					_refused = refused;
					_focusTotal = true;
				}
				else
				{
					_aboutNone = refused;
				}
			}

			// The count is reported only when the answer carries one, so a refused request never
			// calls OnAdded.
			var partitions = answer.Partitions;
			if (partitions is not null)
			{
				// The cast is only reached after the null check above.
				await OnAdded.InvokeAsync((int)partitions);
			}
		}
		finally
		{
			_adding = false;
		}
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<Dialog>(0);
		builder.AddComponentParameter(1, "Title", Text!["AddPartitionsDialog_Title", Topic].Value);
		builder.AddComponentParameter(2, "OnSubmit", EventCallback.Factory.Create(this, AddAsync));
		builder.AddComponentParameter(3, "OnCancel", EventCallback.Factory.Create(this, OnCancel));
		builder.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderBody);
		builder.AddComponentParameter(5, "FooterStart", (RenderFragment)RenderFooterStart);
		builder.AddComponentParameter(6, "Buttons", (RenderFragment)RenderButtons);
		builder.CloseComponent();
	}

	private void RenderBody(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "add-partitions-dialog-body");

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "add-partitions-dialog-form");
		builder.OpenComponent<LabelledInput>(4);
		builder.AddComponentParameter(5, "Label", Text!["AddPartitionsDialog_Total"].Value);
		builder.AddComponentParameter(6, "For", TheTotal);
		builder.AddComponentParameter(7, "ChildContent", (RenderFragment)RenderTotal);
		builder.CloseComponent();
		builder.CloseElement();

		builder.OpenComponent<Ui.Components.Feedback.Banner>(8);
		builder.AddComponentParameter(9, "Kind", Ui.Components.Feedback.BannerKind.Warning);
		builder.AddComponentParameter(10, "Inline", true);
		builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(inner =>
			inner.AddContent(0, Text!["AddPartitionsDialog_Warning"].Value)));
		builder.CloseComponent();

		builder.CloseElement();
	}

	private void RenderTotal(RenderTreeBuilder builder)
	{
		builder.OpenComponent<TextField>(0);
		builder.AddAttribute(1, "id", TheTotal);
		builder.AddComponentParameter(2, "Value", _total);
		builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<string>(this, Type));
		builder.AddComponentParameter(4, "Numeric", true);
		builder.AddComponentParameter(5, "Disabled", _adding);
		builder.AddComponentParameter(6, "Hint", Today);
		// Invalid and Error both follow _refused, so the field is marked exactly when it carries a
		// message.
		builder.AddComponentParameter(7, "Invalid", _refused is not null);
		builder.AddComponentParameter(8, "Error", ErrorOf(_refused));
		// The captured reference lets OnAfterRenderAsync move the caret here after a refusal about
		// the total.
		builder.AddComponentReferenceCapture(9, field => _totalField = (TextField)field);
		builder.CloseComponent();
	}

	private void RenderFooterStart(RenderTreeBuilder builder)
	{
		// While a request runs the loader replaces the footer line; the refusals are cleared at
		// that point anyway.
		if (_adding)
		{
			builder.OpenComponent<Loader>(0);
			builder.CloseComponent();
			return;
		}

		var refusal = Refusal;
		if (refusal is not null)
		{
			builder.OpenElement(1, "span");
			builder.AddAttribute(2, "class", "add-partitions-dialog-error");
			builder.AddAttribute(3, "role", "alert");
			builder.OpenComponent<Icon>(4);
			builder.AddComponentParameter(5, "Name", "status/error");
			builder.CloseComponent();
			builder.OpenComponent<Hint>(6);
			builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(inner =>
				inner.AddContent(0, refusal)));
			builder.CloseComponent();
			builder.CloseElement();
		}
	}

	private void RenderButtons(RenderTreeBuilder builder)
	{
		builder.OpenComponent<Button>(0);
		builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create(this, OnCancel));
		builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(inner =>
			inner.AddContent(0, Text!["AddPartitionsDialog_Cancel"].Value)));
		builder.CloseComponent();

		builder.OpenComponent<Button>(3);
		builder.AddComponentParameter(4, "Variant", ButtonVariant.Primary);
		builder.AddComponentParameter(5, "Submit", true);
		builder.AddComponentParameter(6, "Disabled", _adding);
		builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(inner =>
			inner.AddContent(0, Text!["AddPartitionsDialog_Add"].Value)));
		builder.CloseComponent();
	}
}
