/*
 * Shows a modal that asks for a certificate common name prefix and sends a
 * GenerateHttpsCertificate command with that prefix to the Maintenance actor. The _subject field
 * is the only state. The input's callbacks write it, each render reads it to enable the Generate
 * button, and OnConfirmClickAsync sends it. The dialog closes with true only when the post reports
 * success. Cancel closes it through the base class's cancelled path, and a failed post leaves it
 * open.
 */
using NorraVio.Core.Extensions;
using NorraVio.Maintenance.Messages.Commands;
using NorraVio.WebUi.Shared;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace NorraVio.WebUi.Domains.Systems.Certificates;

/// <summary>
/// Modal dialog for generating HTTPS certificate.
/// </summary>
public class CertificateGenerateDialog : HxDialogBase<bool>
{
	[Inject]
	private Api Api { get; set; }

	/// <summary>
	/// Starts empty rather than null, so the IsNullOrWhiteSpace check and the command never see
	/// null; empty or whitespace-only text keeps the Generate button disabled.
	/// </summary>
	private string _subject = string.Empty;

	protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<HxModal>(0);
		__builder.AddComponentParameter(1, "HeaderCssClass", "h6");
		__builder.AddComponentParameter(2, "BodyCssClass", "");
		// With a static backdrop, clicks outside the modal do not close it, so only the footer
		// buttons end the dialog.
		__builder.AddComponentParameter(3, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
		__builder.AddComponentParameter(4, "Centered", true);
		__builder.AddComponentParameter(5, "Scrollable", true);
		// Below the md breakpoint the modal fills the screen.
		__builder.AddComponentParameter(6, "Fullscreen", (ModalFullscreen?)ModalFullscreen.MdDown);
		__builder.AddComponentParameter(7, "Size", (ModalSize?)ModalSize.Large);
		__builder.AddAttribute(8, "HeaderTemplate", (RenderFragment)delegate(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2)
		{
			__builder2.AddContent(9, "Generate certificate");
		});
		__builder.AddAttribute(10, "BodyTemplate", (RenderFragment)delegate(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2)
		{
			__builder2.OpenElement(11, "div");
			__builder2.AddAttribute(12, "class", "mb-3");
			__builder2.OpenComponent<HxInputText>(13);
			__builder2.AddComponentParameter(14, "Label", "Certificate Common Name Prefix");
			// Updates _subject on each input event rather than waiting for the change event, so
			// the Generate button's Enabled state can follow typing; a null value becomes empty.
			__builder2.AddComponentParameter(15, "oninput", EventCallback.Factory.Create(this, delegate(global::Microsoft.AspNetCore.Components.ChangeEventArgs args)
			{
				_subject = args.Value?.ToString() ?? string.Empty;
			}));
			__builder2.AddComponentParameter(16, "Value", _subject);
			__builder2.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, delegate(string __value)
			{
				_subject = __value;
			}, _subject)));
			__builder2.AddComponentParameter(18, "ValueExpression", (global::System.Linq.Expressions.Expression<global::System.Func<string>>)(() => _subject));
			__builder2.CloseComponent();
			__builder2.CloseElement();
			__builder2.AddMarkupContent(19, "\n\t\t");
			__builder2.OpenElement(20, "div");
			__builder2.AddAttribute(21, "class", "mb-3");
			__builder2.OpenComponent<HxIcon>(22);
			__builder2.AddComponentParameter(23, "Icon", BootstrapIcon.ExclamationTriangle);
			__builder2.AddComponentParameter(24, "CssClass", "text-warning");
			__builder2.CloseComponent();
			__builder2.AddMarkupContent(25, "\n\t\t\tChanging the certificate will restart this server application. Please restart the client application or browser afterwards.\n\t\t");
			__builder2.CloseElement();
		});
		__builder.AddAttribute(26, "FooterTemplate", (RenderFragment)delegate(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2)
		{
			__builder2.OpenComponent<HxButton>(27);
			__builder2.AddComponentParameter(28, "Color", (ThemeColor?)ThemeColor.Primary);
			__builder2.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirmClickAsync));
			// Re-evaluated on each render: a subject of "  " leaves the button disabled, while
			// "lab" enables it.
			__builder2.AddComponentParameter(30, "Enabled", !_subject.IsNullOrWhiteSpace());
			__builder2.AddComponentParameter(31, "Text", "Generate and Apply");
			__builder2.CloseComponent();
			__builder2.AddMarkupContent(32, "\n\t\t");
			__builder2.OpenComponent<HxButton>(33);
			__builder2.AddComponentParameter(34, "Color", (ThemeColor?)ThemeColor.Light);
			__builder2.AddComponentParameter(35, "CssClass", "btn-cancel");
			__builder2.AddComponentParameter(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancelClickAsync));
			__builder2.AddComponentParameter(37, "Text", "Cancel");
			__builder2.CloseComponent();
		});
		__builder.AddComponentReferenceCapture(38, delegate(object __value)
		{
			// Keeps the rendered HxModal in the inherited modal field.
			modal = (HxModal)__value;
		});
		__builder.CloseComponent();
	}

	/// <summary>
	/// Posts the command with the typed prefix, and the last argument describes the action to the
	/// error-handled post. When the call returns false the dialog stays open with its input intact,
	/// so the user can retry or cancel.
	/// </summary>
	private async Task OnConfirmClickAsync(MouseEventArgs _)
	{
		bool succeeded = await Api.ErrorHandledPostToActorAsync(NorraVio.Core.Message.ServerMessageTarget.Maintenance, new GenerateHttpsCertificate
		{
			CommonNamePrefix = _subject
		}, "generate and apply certificate from certificate store").ConfigureAwait(continueOnCapturedContext: false);
		if (succeeded)
		{
			// succeeded is always true at this point, so the dialog's result is true.
			await HideAsync(succeeded).ConfigureAwait(continueOnCapturedContext: false);
		}
	}

	private async Task OnCancelClickAsync(MouseEventArgs _)
	{
		await HideAsCancelledAsync().ConfigureAwait(continueOnCapturedContext: false);
	}
}
