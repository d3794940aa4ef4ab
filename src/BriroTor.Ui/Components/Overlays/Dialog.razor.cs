using System.Globalization;
using BriroTor.Application.Layout;
using BriroTor.Contracts.Layout;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Overlays;

public sealed partial class Dialog : ComponentBase, IAsyncDisposable
{
	/// <summary>
	/// Each arrow-key press with Alt and Shift grows or shrinks the panel by this many pixels,
	/// before the result is fitted.
	/// </summary>
	public const int Step = 16;

	private const string TheScript = "./_content/BriroTor.Ui/Components/Overlays/Dialog.razor.js";

	/// <summary>
	/// A Guid keeps the title id unique when several dialogs are open, since aria-labelledby and
	/// the JS hold both key on it.
	/// </summary>
	private readonly string _id = $"dialog-{Guid.NewGuid():N}";
	private ElementReference _panel;
	private IJSObjectReference? _module;
	private DotNetObjectReference<Dialog>? _self;
	private bool _held;
	/// <summary>
	/// Set only once attach has answered, so disposal detaches only a panel the script is listening
	/// to.
	/// </summary>
	private bool _attached;

	// hidden until the saved size is known
	private bool _ready = true;

	// the remembered size, once the query for it has answered
	private DialogSizeView? _size;

	// the window's size as measured in JS; null until the first read
	private DialogMeasure? _window;

	[Parameter, EditorRequired] public required string Title { get; set; }
	[Parameter] public RenderFragment? ChildContent { get; set; }
	[Parameter] public RenderFragment? FooterStart { get; set; }
	[Parameter] public RenderFragment? Buttons { get; set; }
	[Parameter] public int Width { get; set; } = 560;
	[Parameter] public bool Sectioned { get; set; }
	[Parameter] public bool Modal { get; set; } = true;
	[Parameter] public EventCallback OnSubmit { get; set; }
	[Parameter] public EventCallback OnCancel { get; set; }
	[Parameter] public EventCallback OnHeld { get; set; }
	[Parameter] public bool CancelledByAClickOutside { get; set; }

	[Parameter] public string? SizeKey { get; set; }
	[Parameter] public int MinimumWidth { get; set; }
	[Parameter] public int MinimumHeight { get; set; }

	[Inject] private IJSRuntime Script { get; set; } = default!;
	[Inject] private IDispatcher Dispatcher { get; set; } = default!;
	[Inject] private IStringLocalizer<Dialog> Text { get; set; } = default!;

	// The remembered size fitted to where the window stands now, without
	// overwriting the remembered size: restore the window and it comes back
	// out. No remembered size, nothing to show.
	private DialogSizeView? Shown => _size is { } size ? Fitted(size) : null;

	/// <summary>
	/// A blank or whitespace SizeKey turns off resizing, the size query, the save and the grips
	/// alike.
	/// </summary>
	private bool Resizable => !string.IsNullOrWhiteSpace(SizeKey);

	// With a remembered size, that size drives the panel; otherwise the
	// Width parameter does.
	private string SizeStyle
	{
		get
		{
			if (!Resizable)
				return string.Create(CultureInfo.InvariantCulture, $"width: {Width}px");

			var size = Shown;
			var width = size?.Width ?? Width;
			// With nothing remembered, the height falls back to MinimumHeight, which with no
			// minimum set is 0.
			var height = size?.Height ?? MinimumHeight;

			var style = string.Create(CultureInfo.InvariantCulture,
				$"width: {width}px; min-width: {MinimumWidth}px; min-height: {height}px");

			// The style is still written while hidden so the panel keeps its layout and does not
			// jump once shown.
			return _ready ? style : style + "; visibility: hidden";
		}
	}

	private string TitleId => $"{_id}-title";

	public async ValueTask DisposeAsync()
	{
		try
		{
			// Without the imported module nothing was attached or held, so there is nothing to
			// undo.
			if (_module is null) return;

			if (_attached)
				await _module.InvokeVoidAsync("detach", _panel); // stops listening

			if (_held)
				await _module.InvokeVoidAsync("release", _id);

			await _module.DisposeAsync();
		}
		catch (JSDisconnectedException)
		{
			// the window went away around us; nothing left to tidy up
		}
		finally
		{
			// Disposed last, after detach, so the script cannot call back into a released
			// reference.
			_self?.Dispose();
		}
	}

	//──────────────── public API

	[JSInvokable("Resized")]
	public Task ResizedAsync(int width, int height) => ResizeAsync(new DialogSizeView { Width = width, Height = height });

	// Called when the window is measured again, such as when it is maximised
	// or restored, so the shown size is fitted afresh.
	[JSInvokable("WindowMeasured")]
	public Task WindowMeasuredAsync(int width, int height)
	{
		_window = new DialogMeasure { Width = width, Height = height };
		StateHasChanged(); // the capped size changes now

		return Task.CompletedTask;
	}

	//──────────────── lifecycle

	protected override async Task OnInitializedAsync()
	{
		if (!Resizable) return;

		// Held false for the whole query, so OnAfterRenderAsync waits and the panel stays hidden
		// until the size is known or the query fails.
		_ready = false;
		try
		{
			_size = await Dispatcher.QueryAsync(new GetDialogSize(SizeKey!));
		}
		finally
		{
			_ready = true;
		}
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		// The script is loaded once, and only for a dialog that is modal or
		// resizable.
		if (!_ready || (!Modal && !Resizable) || _module is not null) return;

		_module = await Script.InvokeAsync<IJSObjectReference>("import", TheScript);

		if (Resizable)
		{
			_self = DotNetObjectReference.Create(this);
			var options = new DialogResizeOptions
			{
				MinimumWidth = MinimumWidth,
				MinimumHeight = MinimumHeight,
				MaximumPercent = DialogSizing.MaximumPercent,
				Centred = Modal,
			};

			// Attaching measures the window; a remembered size that no longer
			// fits it is re-rendered fitted.
			_window = await _module.InvokeAsync<DialogMeasure>("attach", _panel, _self, options);
			_attached = true;

			// Compared by value: a remembered 900×700 in a window that fits only 800×600 differs
			// once fitted, so the first render is redone.
			if (_window is not null && _size is { } size && Fitted(size) != size)
				StateHasChanged();
		}

		if (Modal)
		{
			// Held after attaching so the hold covers the panel at its settled size; OnHeld fires
			// only once focus is held.
			await _module.InvokeVoidAsync("hold", _panel, _id);
			_held = true;
			await OnHeld.InvokeAsync();
		}
	}

	//──────────────── keys

	// Escape anywhere inside the modal cancels it
	private Task PressAsync(KeyboardEventArgs pressed)
	{
		return pressed.Key == "Escape" ? OnCancel.InvokeAsync() : Task.CompletedTask;
	}

	//──────────────── resizing from the keyboard

	private async Task ResizeByKeyAsync(KeyboardEventArgs pressed)
	{
		// Alt+Shift without Ctrl or Meta, so plain arrows still move within the form's fields.
		if (!(Resizable && pressed.AltKey && pressed.ShiftKey && !pressed.CtrlKey && !pressed.MetaKey))
			return;

		var (across, down) = pressed.Key switch
		{
			"ArrowRight" => (Step, 0),
			"ArrowLeft" => (-Step, 0),
			"ArrowDown" => (0, Step),
			"ArrowUp" => (0, -Step),
			_ => (0, 0),
		};
		if (across == 0 && down == 0) return;

		// steps from the size that is shown, or from the drawn size when
		// nothing is remembered yet
		var size = Shown ?? await DrawnSizeAsync();
		await ResizeAsync(new DialogSizeView
		{
			Width = size.Width + across,
			Height = size.Height + down
		});
	}

	//──────────────── the size

	// The panel's size as drawn, measured by the script; without the script,
	// the default width and the minimum height.
	private async Task<DialogSizeView> DrawnSizeAsync()
	{
		var drawn = _module is null ? null : await _module.InvokeAsync<DialogMeasure?>("measure", _panel);

		return new DialogSizeView
		{
			Width = drawn?.Width ?? Width,
			Height = drawn?.Height ?? MinimumHeight
		};
	}

	// limits bed in on every edit, arrows and drags alike
	private async Task ResizeAsync(DialogSizeView asked)
	{
		if (!Resizable) return;

		// The fitted size, not the asked one, is both shown and saved, so an oversized drag is
		// never remembered.
		_size = Fitted(asked);

		StateHasChanged();

		// remembered for the next time this dialog opens
		await Dispatcher.SendAsync(new SaveDialogSize(SizeKey!, _size));
	}

	// A size fitted to the window as last measured; before the window is
	// measured it is only held to the minimums.
	private DialogSizeView Fitted(DialogSizeView size)
	{
		var window = _window;
		if (window is null)
			return new DialogSizeView
			{
				Width = Math.Max(size.Width, MinimumWidth),
				Height = Math.Max(size.Height, MinimumHeight),
			};

		return DialogSizing.Within(size, MinimumWidth, MinimumHeight, window.Width, window.Height);
	}
}
