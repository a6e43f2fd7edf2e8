/*
 * Renders a hand-built Blazor edit form for an electrolyte command, with name, part number and
 * description inputs and an image area. Each input writes its value straight back into Model, so
 * the command object itself holds the edited state. The image area offers a drop zone while
 * Model.ImageBase64 is null and a preview with a delete button once it is set. ConfirmAsync sends
 * a command through the server connection and turns the returned reason into validation messages,
 * using the EditForm reference captured during rendering.
 */
using System.Linq.Expressions;

using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Dialogs;

using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using SollaRix.Server.WebUi.Shared.Validations;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using SollaRix.Server.WebUi.Shared.DynamicFields;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;

public class ElectrolyteForm : ComponentBase
{
	#region Injects
	[Inject]
	private IServerConnection ServerConnection { get; set; }
	#endregion

	#region Fields
	/// <summary>
	/// Filled in by the reference capture in BuildRenderTree; until the first render it is null.
	/// </summary>
	private EditForm _editForm;
	/// <summary>
	/// Initialised eagerly so it has a value before rendering; the capture in BuildFormContent
	/// swaps in the rendered CustomValidation component.
	/// </summary>
	private CustomValidation _customValidation = new();
	#endregion

	#region ImageInput
	private HxInputFileDropZone? _dropZone;
	/// <summary>
	/// Raised when a dropped file fails the image check and lowered when a supported file is
	/// loaded; while raised, the error text renders above the drop zone.
	/// </summary>
	private bool _dropZoneError;
	#endregion

	#region Parameters
	[Parameter]
	public CreateOrUpdateElectrolyteCommand Model { get; set; }
	#endregion

	#region Layout
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<EditForm>(0);
		builder.AddComponentParameter(1, "Model", Model);
		// The EditContext passed to the child content is not used; BuildFormContent is rendered as
		// is and reads Model directly.
		builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
		builder.AddComponentReferenceCapture(55, value => _editForm = (EditForm)value);
		builder.CloseComponent();
	}

	private void BuildFormContent(RenderTreeBuilder builder)
	{
		builder.OpenComponent<CustomValidation>(3);
		builder.AddComponentReferenceCapture(4, value => _customValidation = (CustomValidation)value);
		builder.CloseComponent();
		builder.AddMarkupContent(5, "\n    ");

		builder.OpenComponent<TechnicalErrorSummary>(6);
		// The tuple pairs the model instance with a property name, so the exclusion applies to
		// Name on this particular object.
		builder.AddComponentParameter(7, "PropertiesNotToShow", new List<(object, string)> { (Model, "Name") });
		builder.CloseComponent();
		builder.AddMarkupContent(8, "\n    ");

		builder.OpenComponent<HxInputText>(9);
		builder.AddComponentParameter(10, "Label", "Name");
		builder.AddComponentParameter(11, "Value", Model.Name);
		builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Model.Name = value));
		builder.AddComponentParameter(13, "ValueExpression", (Expression<Func<string>>)(() => Model.Name));
		builder.CloseComponent();
		builder.AddMarkupContent(14, "\n    ");

		builder.OpenComponent<HxInputText>(15);
		builder.AddComponentParameter(16, "Label", "Part Number");
		builder.AddComponentParameter(17, "Value", Model.PartNumber);
		builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Model.PartNumber = value));
		builder.AddComponentParameter(19, "ValueExpression", (Expression<Func<string>>)(() => Model.PartNumber));
		builder.CloseComponent();
		builder.AddMarkupContent(20, "\n\n    ");

		builder.OpenComponent<HxInputTextArea>(21);
		builder.AddComponentParameter(22, "Label", "Description");
		builder.AddComponentParameter(23, "InputCssClass", "testcell-components__dialog-description");
		builder.AddComponentParameter(24, "Value", Model.Description);
		builder.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Model.Description = value));
		// Each ValueExpression identifies the bound property for the EditContext, so server
		// reasons applied as validation show up beside the matching input.
		builder.AddComponentParameter(26, "ValueExpression", (Expression<Func<string>>)(() => Model.Description));
		builder.CloseComponent();

		// Model.ImageBase64 chooses the layout: a value shows the preview and delete button, null
		// shows the drop zone. The separate sequence ranges keep the two layouts apart when one
		// replaces the other.
		if (Model.ImageBase64 != null)
		{
			builder.OpenElement(27, "div");
			builder.AddMarkupContent(28, "<label class=\"form-label\">\n\t\t\t\tImage\n\t\t\t</label>\n\t\t\t");
			builder.OpenComponent<ElButton>(29);
			builder.AddComponentParameter(30, "CssClass", "align-top");
			builder.AddComponentParameter(31, "Icon", FontAwesomeIcon.TrashCan);
			builder.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClear));
			builder.CloseComponent();
			builder.AddMarkupContent(33, "\n\t\t\t");
			builder.OpenComponent<DynamicFieldImage>(34);
			builder.AddComponentParameter(35, "CssClass", "form-control");
			builder.AddComponentParameter(36, "ImageCss", "testcell-components__image-dialog");
			builder.AddComponentParameter(37, "Base64", Model.ImageBase64);
			builder.AddComponentParameter(38, "Base64Changed", EventCallback.Factory.Create<string>(this, (string value) => Model.ImageBase64 = value));
			builder.CloseComponent();
			builder.CloseElement();
		}
		else
		{
			builder.OpenElement(39, "div");
			builder.AddMarkupContent(40, "<label class=\"form-label\">\n                Image (max. 5MB)\n            </label>");
			if (_dropZoneError)
			{
				builder.OpenComponent<ElError>(41);
				builder.AddAttribute(42, "ChildContent", (RenderFragment)(content => content.AddContent(43, "File size exceeded or an unsupported image type")));
				builder.CloseComponent();
			}
			builder.OpenComponent<HxInputFileDropZone>(44);
			builder.AddComponentParameter(45, "Accept", ImageHelper.SupportedImageTypes);
			builder.AddComponentParameter(46, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnDragAsync));
			builder.AddAttribute(47, "NoFilesTemplate", (RenderFragment)(template =>
			{
				template.OpenElement(48, "div");
				template.AddAttribute(49, "class", "display-6 text-center");
				template.OpenComponent<HxIcon>(50);
				template.AddComponentParameter(51, "Icon", (IconBase)FontAwesomeIcon.Image);
				template.CloseComponent();
				template.CloseElement();
				template.AddMarkupContent(52, "\n                    ");
				template.AddMarkupContent(53, "<div>Drop Image</div>");
			}));
			builder.AddComponentReferenceCapture(54, value => _dropZone = (HxInputFileDropZone)value);
			builder.CloseComponent();
			builder.CloseElement();
		}
	}
	#endregion

	#region Methods
	/// <summary>
	/// The result is returned unchanged after its reason, if any, is applied to the form as
	/// validation.
	/// </summary>
	public async Task<ICommandResultDto> ConfirmAsync(CreateOrUpdateElectrolyteCommand command)
	{
		var result = await ServerConnection.ExecuteAsync(command);
		ApplyServerReason(result.GetReasonForCompatibility());
		return result;
	}

	public void ApplyServerReason(ReasonDto? reason)
	{
		// Uses the model held by the captured EditForm, which is Model; if the form has not
		// rendered yet, _editForm is null and this throws.
		_customValidation.ApplyReasonAsValidation(_editForm.Model, reason);
	}

	private async Task OnDragAsync(InputFileChangeEventArgs ev)
	{
		// An InvalidOperationException raised while handling the file is swallowed, so the user
		// sees no message for it.
		try
		{
			var file = ev.File;
			// Unsupported files clear the drop zone and set the error flag; supported ones clear
			// the flag and load as Base64 into Model, and the following render swaps the drop zone
			// for the preview.
			if (!ImageHelper.IsSupportedImage(file))
			{
				await _dropZone!.ResetAsync().ConfigureAwait(false);
				_dropZoneError = true;
			}
			else
			{
				_dropZoneError = false;
				Model.ImageBase64 = await ImageHelper.LoadAsBase64Async(file);
			}
		}
		catch (InvalidOperationException) { }
	}

	private void OnClear()
	{
		// Setting the image to null brings back the drop zone once the callback's re-render runs.
		Model.ImageBase64 = null;
	}
	#endregion
}
