/*
 * A generic Blazor modal dialog on the Havit dialog base that holds a context object, which
 * ShowAsync stores before opening so that the title, text, button and template callbacks can read
 * it. After the first render it registers itself with JavaScript under its generated id. Whenever
 * _shouldSelectFirstOnAfterRender is set, it asks JavaScript to focus the first input. JavaScript
 * calls back to trigger confirmation on a key press. Confirming runs OnConfirmClick and then hides
 * the dialog with HideOnConfirm, unless that value is the default.
 */
using SollaRix.Server.WebUi.Shared.HotKeys;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Shared.Modals;

public partial class ElDialog<TContext, TResult> : HxDialogBase<TResult>
{
	[Inject]
	private IJSRuntime JsRuntime { get; set; }

	[Parameter]
	public Func<TContext, string>? Title { get; set; }

	[Parameter]
	public Func<TContext, string>? SubTitle { get; set; }

	[Parameter]
	public EventCallback<TContext> OnConfirmClick { get; set; }

	[Parameter]
	public EventCallback<ModalHidingEventArgs> OnHiding { get; set; }

	[Parameter]
	public FontAwesomeIcon ButtonIcon { get; set; }

	[Parameter]
	public ThemeColor ButtonColor { get; set; } = ThemeColor.Primary;

	[Parameter]
	public Func<TContext, string>? ButtonTextFunc { get; set; }

	[Parameter]
	public string ButtonText { get; set; } = "Ok";

	[Parameter]
	public Func<TContext, string>? Text { get; set; }

	[Parameter]
	public RenderFragment<TContext>? TitleTemplate { get; set; }

	[Parameter]
	public RenderFragment<TContext>? SubTitleTemplate { get; set; }

	[Parameter]
	public RenderFragment<TContext>? BodyTemplate { get; set; }

	[Parameter]
	public RenderFragment<TContext>? FooterTemplate { get; set; }

	[Parameter]
	public bool Centered { get; set; } = true;

	[Parameter]
	public bool Scrollable { get; set; } = false;

	[Parameter]
	public ModalSize Size { get; set; }

	/// <summary>
	/// This is the result passed to HideAsync after confirming. If it is left at default(TResult),
	/// such as false or null, the dialog stays open after OnConfirmClick runs.
	/// </summary>
	[Parameter]
	public TResult HideOnConfirm { get; set; }

	[Parameter]
	public string TitleCss { get; set; } = "h5";

	[Parameter]
	public string SubTitleCss { get; set; } = "h6 mb-0 mt-2";

	[Parameter]
	public string TextCss { get; set; } = string.Empty;

	[Parameter]
	public ModalBackdrop Backdrop { get; set; } = ModalBackdrop.Static;

	[Parameter]
	public ModalFullscreen Fullscreen { get; set; } = ModalFullscreen.MdDown;

	[Parameter]
	public bool Animated { get; set; } = true;

	[Parameter]
	public Func<TContext, bool>? ConfirmDisabled { get; set; }

	/// <summary>
	/// It starts as true, so the first render focuses the first input.
	/// RequestSelectFirstOnAfterRender sets it again.
	/// </summary>
	private bool _shouldSelectFirstOnAfterRender = true;

	[Parameter]
	public bool DoNotConfirmOnEnter { get; set; } = false;

	public TContext Context { get; private set; }

	private readonly string _id = App.GenerateComponentId();

	protected override void OnInitialized()
	{
		if (ButtonTextFunc == null)
		{
			// The lambda reads ButtonText each time it is called, so the markup can always use
			// ButtonTextFunc.
			ButtonTextFunc = _ => ButtonText;
		}
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		if (firstRender)
		{
			await JsRuntime.InvokeVoidAsync("ElDialog_Init", DotNetObjectReference.Create(this), _id).ConfigureAwait(false);
		}

		if (_shouldSelectFirstOnAfterRender)
		{
			// The flag is cleared before the awaited interop call, so each request focuses only
			// once.
			_shouldSelectFirstOnAfterRender = false;
			await JsRuntime.InvokeVoidAsync("ElDialog_SelectFirstInput", DotNetObjectReference.Create(this), _id).ConfigureAwait(false);
		}
	}

	private async Task SelectFirstInputAsync()
	{
		await JsRuntime.InvokeVoidAsync("ElDialog_SelectFirstInput", DotNetObjectReference.Create(this), _id).ConfigureAwait(false);
	}

	public void RequestSelectFirstOnAfterRender()
	{
		_shouldSelectFirstOnAfterRender = true;
		// The extra render makes OnAfterRenderAsync run again, where the flag is consumed.
		StateHasChanged();
	}

	private async Task OnConfirmClickInternalAsync()
	{
		await OnConfirmClick.InvokeAsync(Context).ConfigureAwait(false);

		if (HideOnConfirm != null && !HideOnConfirm.Equals(default(TResult)))
		{
			await HideAsync(HideOnConfirm).ConfigureAwait(false);
		}
	}

	public async Task<DialogResult<TResult>> ShowAsync(TContext context)
	{
		// The context is stored before showing, so callbacks and templates see it on the dialog's
		// first render.
		Context = context;
		return await base.ShowAsync().ConfigureAwait(false);
	}

	public async Task HideAsync(TResult result)
	{
		await base.HideAsync(result).ConfigureAwait(false);
	}

	[JSInvokable("ElDialog_HandleKeyPressAsync")]
	public async Task HandleKeyPressAsync(string key)
	{
		// The key value is ignored. Confirmation runs only when ConfirmDisabled is absent or
		// returns false for the current Context.
		if(ConfirmDisabled == null || !ConfirmDisabled(Context))
			await OnConfirmClickInternalAsync().ConfigureAwait(false);
	}

	[JSInvokable("ElDialog_GetDoNotConfirmOnEnter")]
	public bool GetDoNotConfirmOnEnter()
	{
		return DoNotConfirmOnEnter;
	}

	/// <summary>
	/// This closes through the base class's cancelled path rather than HideAsync with a result.
	/// </summary>
	public Task CancelAsync() => HideAsCancelledAsync();
}
