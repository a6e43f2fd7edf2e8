/*
 * Wraps an ElDialog in a component whose body is an EditForm bound to the dialog context,
 * validated by data annotations plus a CustomValidation component that can take a server reason.
 * Every confirm path (the dialog's own confirm, the footer button and key presses forwarded from
 * script) goes through HandleFormSubmitAsync, which raises OnConfirmClick only after validation
 * passes. Callers open it with ShowDialogAsync and then report their outcome with
 * ApplyReasonAsValidation or ApplyReasonAsValidationAndAcknowledgeAsync. A reason that holds only
 * non-error messages swaps the footer for a single acknowledge button. The dialog, form and
 * validator references are captured during render, so these methods need the component to have
 * rendered first.
 */
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Validations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Reactive.Linq;

namespace SollaRix.Server.WebUi.Shared.Modals;

public class ElDialogEditForm<TContext> : ComponentBase
{
	[Parameter] public Func<TContext, string> Title { get; set; }
	[Parameter] public string ButtonText { get; set; } = "Ok";
	[Parameter] public FontAwesomeIcon ButtonIcon { get; set; }
	[Parameter] public Func<TContext, bool> ConfirmDisabled { get; set; }
	[Parameter] public TContext HideOnConfirm { get; set; }
	[Parameter] public ThemeColor ButtonColor { get; set; } = ThemeColor.Primary;
	[Parameter] public bool Centered { get; set; } = true;
	[Parameter] public bool Scrollable { get; set; } = false;
	[Parameter] public ModalSize Size { get; set; }
	[Parameter] public bool DoNotConfirmOnEnter { get; set; }
	[Parameter] public string TitleCss { get; set; } = "h5";
	[Parameter] public string TextCss { get; set; } = string.Empty;
	[Parameter] public ModalBackdrop Backdrop { get; set; } = ModalBackdrop.Static;
	[Parameter] public ModalFullscreen Fullscreen { get; set; } = ModalFullscreen.MediumDown;

	[Parameter] public RenderFragment<TContext>? TitleTemplate { get; set; }

	[Parameter] public RenderFragment<TContext>? FormTemplate { get; set; }

	[Parameter] public EventCallback<TContext> OnConfirmClick { get; set; }

	#region Fields

	/// <summary>
	/// Set as the id of the outer div and passed to the script in OnAfterRenderAsync, so the script
	/// can find this component's markup.
	/// </summary>
	private readonly string _id = App.GenerateComponentId();

	private ElDialog<TContext, TContext> _dialog;
	private EditForm _editForm;
	private CustomValidation _customValidation;
	/// <summary>
	/// Shown as a ReasonSummary under the form while it is not null, and reset by
	/// ClearValidationErrors.
	/// </summary>
	private SollaRix.Server.Utils.Common.Reasons.Dtos.ReasonDto? _reason;
	/// <summary>
	/// When true, the footer shows only the acknowledge button, and a key press hides the dialog
	/// instead of submitting the form.
	/// </summary>
	private bool _userMustConfirmReadInformation;
	[Inject] private IJSRuntime JsRuntime { get; set; }
	#endregion Fields

	#region Methods

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "id", _id);

		builder.OpenComponent<ElDialog<TContext, TContext>>(2);
		builder.AddComponentParameter(3, "Title", Title);
		builder.AddComponentParameter(4, "ButtonText", ButtonText);
		builder.AddComponentParameter(5, "ButtonIcon", ButtonIcon);
		builder.AddComponentParameter(6, "ButtonColor", ButtonColor);
		builder.AddComponentParameter(7, "ConfirmDisabled", ConfirmDisabled);
		// The dialog's confirm is routed through validation rather than straight to
		// OnConfirmClick, so an invalid form is never confirmed.
		builder.AddComponentParameter(8, "OnConfirmClick", EventCallback.Factory.Create<TContext>(this, HandleFormSubmitAsync));
		builder.AddComponentParameter(9, "HideOnConfirm", HideOnConfirm);
		builder.AddComponentParameter(10, "Centered", Centered);
		builder.AddComponentParameter(11, "Scrollable", Scrollable);
		builder.AddComponentParameter(12, "Size", Size);
		builder.AddComponentParameter(13, "TitleCss", TitleCss);
		builder.AddComponentParameter(14, "TextCss", TextCss);
		builder.AddComponentParameter(15, "Backdrop", Backdrop);
		builder.AddComponentParameter(16, "Fullscreen", Fullscreen);
		// The inner dialog always gets true; this component's own DoNotConfirmOnEnter reaches the
		// script only through GetDoNotConfirmOnEnter.
		builder.AddComponentParameter(17, "DoNotConfirmOnEnter", true);
		builder.AddComponentParameter(18, "TitleTemplate", TitleTemplate);

		// The form's Model is the dialog context, so validation checks the same object that was
		// passed to ShowDialogAsync.
		builder.AddAttribute(19, "BodyTemplate", (RenderFragment<TContext>)(dialogContext => bodyBuilder =>
		{
			bodyBuilder.OpenComponent<EditForm>(20);
			bodyBuilder.AddComponentParameter(21, "Model", dialogContext);
			bodyBuilder.AddComponentParameter(22, "FormName", "DialogEditForm");
			bodyBuilder.AddAttribute(23, "ChildContent", (RenderFragment<EditContext>)(editContext => formBuilder =>
			{
				formBuilder.OpenComponent<CustomValidation>(24);
				// Null until the form renders, which is why ClearValidationErrors and
				// ApplyReasonAsValidation call it with ?.
				formBuilder.AddComponentReferenceCapture(25, value => _customValidation = (CustomValidation)value);
				formBuilder.CloseComponent();
				formBuilder.AddMarkupContent(26, "\n\t\t\t\t");
				formBuilder.OpenComponent<DataAnnotationsValidator>(27);
				formBuilder.CloseComponent();

				if (FormTemplate != null)
				{
					formBuilder.AddContent(28, FormTemplate(dialogContext));
				}

				if (_reason != null)
				{
					formBuilder.OpenElement(29, "div");
					formBuilder.OpenElement(30, "small");
					formBuilder.OpenComponent<ReasonSummary>(31);
					formBuilder.AddComponentParameter(32, "Reason", _reason);
					formBuilder.CloseComponent();
					formBuilder.CloseElement();
					formBuilder.CloseElement();
				}
			}));
			bodyBuilder.AddComponentReferenceCapture(33, value => _editForm = (EditForm)value);
			bodyBuilder.CloseComponent();
		}));

		builder.AddAttribute(34, "FooterTemplate", (RenderFragment<TContext>)(footerContext => footerBuilder =>
		{
			// Acknowledge mode renders only one button and returns early, so neither the normal
			// confirm button nor the cancel button is shown.
			if (_userMustConfirmReadInformation)
			{
				footerBuilder.OpenComponent<ElButton>(35);
				footerBuilder.AddComponentParameter(36, "Text", "Acknowledge");
				footerBuilder.AddComponentParameter(37, "Icon", FontAwesomeIcon.Check);
				footerBuilder.AddComponentParameter(38, "Color", ThemeColor.Primary);
				footerBuilder.AddComponentParameter(39, "Hotkey", "enter");
				footerBuilder.AddComponentParameter(40, "HotkeyModifier", "ctrl");
				footerBuilder.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await OnReadInformationConfirmClickAsync().ConfigureAwait(false)));
				footerBuilder.CloseComponent();
				return;
			}

			footerBuilder.OpenComponent<ElButton>(42);
			footerBuilder.AddComponentParameter(43, "Text", ButtonText);
			footerBuilder.AddComponentParameter(44, "Icon", ButtonIcon);
			footerBuilder.AddComponentParameter(45, "Color", ButtonColor);
			footerBuilder.AddComponentParameter(46, "Hotkey", "enter");
			footerBuilder.AddComponentParameter(47, "HotkeyModifier", "ctrl");
			// A null ConfirmDisabled or a false result both leave the button enabled; the context
			// is read from the dialog at render time.
			footerBuilder.AddComponentParameter(48, "Enabled", ConfirmDisabled?.Invoke(_dialog.Context) != true);
			footerBuilder.AddComponentParameter(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await HandleFormSubmitAsync(_dialog.Context).ConfigureAwait(false)));
			footerBuilder.CloseComponent();
			footerBuilder.AddMarkupContent(50, "\n\t\t\t\t");
			footerBuilder.OpenComponent<ElCancelButton>(51);
			footerBuilder.AddComponentParameter(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelAsync));
			footerBuilder.CloseComponent();
		}));

		builder.AddComponentReferenceCapture(53, value => _dialog = (ElDialog<TContext, TContext>)value);
		builder.CloseComponent();

		builder.CloseElement();
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		if (firstRender)
		{
			// Registers this instance with the script once, after the first render, so the script
			// can call the JSInvokable methods below.
			await JsRuntime.InvokeVoidAsync("ElDialog_Init", DotNetObjectReference.Create(this), _id).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Earlier errors, reason and acknowledge state are cleared first; Value is the context that
	/// was passed in, not one returned by the dialog.
	/// </summary>
	public async Task<ElDialogResult<TContext>> ShowDialogAsync(TContext context)
	{
		ClearValidationErrors();
		DialogResult<TContext> resultSuccess = await _dialog.ShowAsync(context);

		return new ElDialogResult<TContext>
		{
			Value = context,
			Successful = resultSuccess.Successful,
		};
	}

	async Task HandleFormSubmitAsync(TContext context)
	{
		// If the form has not been captured yet, the comparison is null rather than true, so
		// nothing is submitted.
		if (_editForm?.EditContext?.Validate() == true)
		{
			await HandleValidSubmitAsync(context);
		}
	}

	private async Task HandleValidSubmitAsync(TContext context)
	{
		await OnConfirmClick.InvokeAsync(context);
	}

	public void ClearValidationErrors()
	{
		_userMustConfirmReadInformation = false;
		_customValidation?.ClearErrors();
		_reason = null;
	}
	
	/// <summary>
	/// Does nothing unless the form has a model; in that case _reason is also left unchanged.
	/// </summary>
	public void ApplyReasonAsValidation(SollaRix.Server.Utils.Common.Reasons.Dtos.ReasonDto? reason)
	{
		if (_editForm?.Model != null) 
		{
			_customValidation?.ApplyReasonAsValidation(_editForm.Model, reason);
			_reason = reason;
		}
	}
	
	/// <summary>
	/// Traced: a null reason or one with no messages hides the dialog; messages [Warning, Info]
	/// with no Error switch to acknowledge mode; [Warning, Error] leave the dialog open with the
	/// errors shown.
	/// </summary>
	public async Task ApplyReasonAsValidationAndAcknowledgeAsync(SollaRix.Server.Utils.Common.Reasons.Dtos.ReasonDto reason)
	{
		ApplyReasonAsValidation(reason);

		if (reason?.Messages?.Any() != true)
		{
			await _dialog.HideAsync(_dialog.Context);
		}
		else if (reason.Messages.All(i => i.Severity != SollaRix.Server.Utils.Common.Validation.ValidationErrorEnumeration.Error))
		{
			LetUserConfirmReadInformation();
		}
	}

	/// <summary>
	/// Hides the dialog with the context it currently holds, the same call the acknowledge path
	/// uses.
	/// </summary>
	public Task HideAsync()
	{
		return _dialog.HideAsync(_dialog.Context);
	}

	public Task HideAsync(TContext context)
	{
		return _dialog.HideAsync(context);
	}

	public Task CancelAsync()
	{
		return _dialog.CancelAsync();
	}

	#endregion

	public void LetUserConfirmReadInformation()
	{
		_userMustConfirmReadInformation = true;
	}

	/// <summary>
	/// The flag is reset before hiding, so the footer is back to normal if the dialog is drawn
	/// again.
	/// </summary>
	private async Task OnReadInformationConfirmClickAsync()
	{
		_userMustConfirmReadInformation = false;
		await HideAsync(_dialog.Context);
	}

	#region Keyboard

	/// <summary>
	/// The key value is not examined: any forwarded call confirms, unless ConfirmDisabled returns
	/// true for the current context. In acknowledge mode it hides the dialog; otherwise it goes
	/// through the same validated submit as the button.
	/// </summary>
	[JSInvokable("ElDialog_HandleKeyPressAsync")]
	public async Task HandleKeyPressAsync(string key)
	{
		if (ConfirmDisabled?.Invoke(_dialog.Context) != true)
		{
			if (_userMustConfirmReadInformation)
			{
				await OnReadInformationConfirmClickAsync().ConfigureAwait(false);
			}
			else
			{
				await HandleFormSubmitAsync(_dialog.Context).ConfigureAwait(false);
			}
		}
	}

	/// <summary>
	/// Lets the script read the current parameter value when a key is pressed, since the inner
	/// dialog is always told not to confirm on Enter.
	/// </summary>
	[JSInvokable("ElDialog_GetDoNotConfirmOnEnter")]
	public bool GetDoNotConfirmOnEnter()
	{
		return DoNotConfirmOnEnter;
	}

	#endregion
}
