/*
 * A Blazor form component for creating or updating an upper plunger, with its render tree built by
 * hand. It renders an EditForm bound to Model, with name, part number and description inputs, a
 * material picker and an image field. OnParametersSetAsync keeps _materialDto in step with
 * Model.MaterialId, and the selection and removal handlers change both together. Dropped image
 * files are checked and loaded into Model.ImageBase64. The public ConfirmAsync executes a command
 * and maps the result's reason onto the form, so it relies on the EditForm and CustomValidation
 * references captured during rendering.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.DynamicFields;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.SearchBox;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using SollaRix.Server.WebUi.Shared.Validations;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;

public class UpperPlungerForm : ComponentBase
{
	/// <summary>
	/// Assigned by the reference capture on the EditForm, so it stays null until the first render;
	/// ConfirmAsync reads its Model.
	/// </summary>
	private EditForm _editForm = null!;
	/// <summary>
	/// Replaced by the rendered CustomValidation instance through its reference capture.
	/// </summary>
	private CustomValidation _customValidation = new();
	/// <summary>
	/// The material whose name is shown while Model.MaterialId is set. If MaterialId is set but
	/// this is null, for example after a failed lookup, neither material branch renders and the
	/// field disappears.
	/// </summary>
	private MaterialDto? _materialDto;
	private HxInputFileDropZone _dropZone = null!;
	/// <summary>
	/// Shows the ElError above the drop zone after a rejected file, and is cleared once a supported
	/// file arrives.
	/// </summary>
	private bool _dropZoneError;

	[Parameter]
	[EditorRequired]
	public required CreateOrUpdateUpperPlungerCommand Model { get; set; }

	/// <summary>
	/// Not a component parameter; it is read only through IsPreAssembled.
	/// </summary>
	public required UpperPlungerDto? UpperPlungerDto { get; set; }

	/// <summary>
	/// A null dto counts as not pre-assembled. When this is true, the material name is muted and
	/// the remove button is left out, so the material can't be changed here.
	/// </summary>
	private bool IsPreAssembled => UpperPlungerDto?.IsPreAssembled ?? false;

	/// <summary>
	/// Used for loading the material in OnParametersSetAsync.
	/// </summary>
	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;

	/// <summary>
	/// Used by ConfirmAsync so the raw command result, including its reason, reaches the form
	/// validation.
	/// </summary>
	[Inject]
	private IServerConnection ServerConnection { get; set; } = null!;

	/// <summary>
	/// The sequence numbers are fixed literals per source position, so the renderer's diff can
	/// match nodes across the conditional branches.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<EditForm>(0);
		builder.AddComponentParameter(1, "Model", (object)Model);
		builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
		{
			formBuilder.OpenComponent<CustomValidation>(3);
			formBuilder.AddComponentReferenceCapture(4, value => _customValidation = (CustomValidation)value);
			formBuilder.CloseComponent();
			formBuilder.AddMarkupContent(5, "\n\t");

			formBuilder.OpenComponent<TechnicalErrorSummary>(6);
			// Errors tied to Model's Name property are excluded from the summary.
			formBuilder.AddComponentParameter(7, "PropertiesNotToShow", new List<(object, string)> { (Model, "Name") });
			formBuilder.CloseComponent();
			formBuilder.AddMarkupContent(8, "\n\t");

			formBuilder.OpenComponent<HxInputText>(9);
			formBuilder.AddComponentParameter(10, "Label", "Name");
			formBuilder.AddComponentParameter(11, "Value", Model.Name);
			formBuilder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Name = value));
			formBuilder.AddComponentParameter(13, "ValueExpression", (Expression<Func<string>>)(() => Model.Name));
			formBuilder.CloseComponent();
			formBuilder.AddMarkupContent(14, "\n\t");

			formBuilder.OpenComponent<HxInputText>(15);
			formBuilder.AddComponentParameter(16, "Label", "Part Number");
			formBuilder.AddComponentParameter(17, "Value", Model.PartNumber);
			formBuilder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.PartNumber = value));
			formBuilder.AddComponentParameter(19, "ValueExpression", (Expression<Func<string>>)(() => Model.PartNumber));
			formBuilder.CloseComponent();

			// Without a material id, a search box is offered; selecting an item fills both
			// Model.MaterialId and _materialDto.
			if (Model.MaterialId is null)
			{
				formBuilder.OpenComponent<SubscriptionSearchBox<MaterialDto>>(20);
				// Builds a fresh ListMaterialsQuery for each search string the box supplies.
				formBuilder.AddComponentParameter(21, "ListQuery", new Func<string, IListQuery<MaterialDto>>(searchString => new ListMaterialsQuery()
				{
					SearchString = searchString
				}));
				formBuilder.AddComponentParameter(22, "Placeholder", "Select Material");
				formBuilder.AddComponentParameter(23, "Label", "Material");
				formBuilder.AddComponentParameter(24, "OnItemSelected", EventCallback.Factory.Create<MaterialDto>(this, OnSelectionChanged));
				formBuilder.AddAttribute(25, "ItemTemplate", (RenderFragment<MaterialDto>)(dto => itemBuilder =>
				{
					itemBuilder.OpenElement(26, "div");
					itemBuilder.AddAttribute(27, "class", "testcell-components__selection-cell");
					itemBuilder.AddContent(28, dto.Name);
					itemBuilder.CloseElement();
				}));
				formBuilder.CloseComponent();
			}
			else if (_materialDto is not null)
			{
				// Read-only view of the chosen material, with a button that clears it unless the
				// plunger is pre-assembled.
				formBuilder.OpenElement(29, "div");
				formBuilder.AddMarkupContent(30, "<label class=\"form-label\">Material</label>\n\t\t\t");
				formBuilder.OpenElement(31, "div");
				formBuilder.AddAttribute(32, "class", IsPreAssembled ? "text-muted" : "");
				formBuilder.AddContent(33, _materialDto.Name);
				if (!IsPreAssembled)
				{
					formBuilder.OpenComponent<ElButton>(34);
					formBuilder.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRemoveMaterial));
					formBuilder.AddComponentParameter(36, "Icon", FontAwesomeIcon.ArrowUpFromBracket);
					formBuilder.CloseComponent();
				}
				formBuilder.CloseElement();
				formBuilder.CloseElement();
			}

			formBuilder.OpenComponent<HxInputTextArea>(37);
			formBuilder.AddComponentParameter(38, "Label", "Description");
			formBuilder.AddComponentParameter(39, "InputCssClass", "testcell-components__dialog-description");
			formBuilder.AddComponentParameter(40, "Value", Model.Description);
			formBuilder.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Description = value));
			formBuilder.AddComponentParameter(42, "ValueExpression", (Expression<Func<string>>)(() => Model.Description));
			formBuilder.CloseComponent();

			// With an image present, a preview plus a delete button is shown; otherwise the drop
			// zone is shown.
			if (Model.ImageBase64 is not null)
			{
				formBuilder.OpenElement(43, "div");
				formBuilder.AddMarkupContent(44, "<label class=\"form-label\">\n\t\t\t\tImage\n\t\t\t</label>\n\t\t\t");
				formBuilder.OpenComponent<ElButton>(45);
				formBuilder.AddComponentParameter(46, "CssClass", "align-top");
				formBuilder.AddComponentParameter(47, "Icon", FontAwesomeIcon.TrashCan);
				formBuilder.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClearImage));
				formBuilder.CloseComponent();
				formBuilder.AddMarkupContent(49, "\n\t\t\t");
				formBuilder.OpenComponent<DynamicFieldImage>(50);
				formBuilder.AddComponentParameter(51, "CssClass", "form-control");
				formBuilder.AddComponentParameter(52, "ImageCss", "testcell-components__image-dialog");
				formBuilder.AddComponentParameter(53, "Base64", Model.ImageBase64);
				// Keeps Model.ImageBase64 in step with changes reported by the image component.
				formBuilder.AddComponentParameter(54, "Base64Changed", EventCallback.Factory.Create<string>(this, value => Model.ImageBase64 = value));
				formBuilder.CloseComponent();
				formBuilder.CloseElement();
			}
			else
			{
				formBuilder.OpenElement(55, "div");
				formBuilder.AddMarkupContent(56, "<label class=\"form-label\">\n\t\t\t\tImage (max. 5MB)\n\t\t\t</label>");
				if (_dropZoneError)
				{
					formBuilder.OpenComponent<ElError>(57);
					formBuilder.AddAttribute(58, "ChildContent", (RenderFragment)(errorBuilder =>
					{
						errorBuilder.AddContent(59, "File size exceeded or an unsupported image type");
					}));
					formBuilder.CloseComponent();
				}
				formBuilder.OpenComponent<HxInputFileDropZone>(60);
				formBuilder.AddComponentParameter(61, "Accept", ImageHelper.SupportedImageTypes);
				formBuilder.AddComponentParameter(62, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnDragAsync));
				formBuilder.AddAttribute(63, "NoFilesTemplate", (RenderFragment)(templateBuilder =>
				{
					templateBuilder.OpenElement(64, "div");
					templateBuilder.AddAttribute(65, "class", "display-6 text-center");
					templateBuilder.OpenComponent<HxIcon>(66);
					templateBuilder.AddComponentParameter(67, "Icon", (IconBase)FontAwesomeIcon.Image);
					templateBuilder.CloseComponent();
					templateBuilder.CloseElement();
					templateBuilder.AddMarkupContent(68, "\n\t\t\t\t\t");
					templateBuilder.AddMarkupContent(69, "<div>Drop Image</div>");
				}));
				// The reference exists only while no image is set, which is also the only time
				// OnDragAsync can be triggered.
				formBuilder.AddComponentReferenceCapture(70, value => _dropZone = (HxInputFileDropZone)value);
				formBuilder.CloseComponent();
				formBuilder.CloseElement();
			}
		}));
		builder.AddComponentReferenceCapture(71, value => _editForm = (EditForm)value);
		builder.CloseComponent();
	}

	/// <summary>
	/// Runs on every parameter set. With MaterialId set, the material is re-queried and
	/// _materialDto takes the result's Value, which may be null; otherwise it is cleared.
	/// </summary>
	protected override async Task OnParametersSetAsync()
	{
		if (Model.MaterialId is not null)
		{
			var materialResult = await ErrorHandledServerConnection.QueryAsync(new GetMaterialQuery()
			{
				MaterialId = Model.MaterialId.Value
			}).ConfigureAwait(false);
			_materialDto = materialResult.Value;
		}
		else
		{
			_materialDto = null;
		}
	}

	/// <summary>
	/// Executes the given command without the error-handling wrapper, then applies any reason from
	/// the result as validation messages against the form's Model. The caller gets the result to
	/// decide what to do next.
	/// </summary>
	public async Task<ICommandResultDto> ConfirmAsync(CreateOrUpdateUpperPlungerCommand command)
	{
		var result = await ServerConnection.ExecuteAsync(command).ConfigureAwait(false);

		// Applies the messages to _editForm.Model, the Model bound at render, rather than to the
		// command argument.
		_customValidation.ApplyReasonAsValidation(_editForm.Model, result.GetReasonForCompatibility());

		return result;
	}

	private async Task OnDragAsync(InputFileChangeEventArgs ev)
	{
		// An InvalidOperationException from the reset or the load is swallowed. If the load
		// throws, _dropZoneError has already been cleared and ImageBase64 keeps its previous
		// value.
		try
		{
			var imageFile = ev.File;
			// On an unsupported file, the drop zone is reset before the error flag is raised.
			if (ImageHelper.IsSupportedImage(imageFile) == false)
			{
				await _dropZone.ResetAsync().ConfigureAwait(false);
				_dropZoneError = true;
				return;
			}
			_dropZoneError = false;
			// A non-null image switches the next render from the drop zone to the preview.
			Model.ImageBase64 = await ImageHelper.LoadAsBase64Async(imageFile);
		}
		catch (InvalidOperationException)
		{ /**/ }
	}

	private void OnClearImage()
	{
		// Setting the image to null brings the drop zone back on the next render.
		Model.ImageBase64 = null;
	}

	private void OnSelectionChanged(MaterialDto dto)
	{
		// Setting both the id and the dto lets the read-only view render straight away, without
		// waiting for OnParametersSetAsync to query again.
		Model.MaterialId = dto.Id;
		_materialDto = dto;
	}

	private void OnRemoveMaterial()
	{
		// Clearing both the id and the dto brings the search box back.
		Model.MaterialId = null;
		_materialDto = null;
	}
}
