/*
 * Renders and backs an edit form for a CreateOrUpdateInsulationSleeveCommand with fields for name,
 * part number, an embedded electrode, a description and an image, writing each edit straight into
 * Model. The render tree is built by hand: BuildRenderTree wraps BuildFormContent in an EditForm
 * and captures references to the form, the CustomValidation and the file drop zone for later
 * calls. OnParametersSetAsync loads the electrode named by Model.ElectrodeId so its name can be
 * shown. ConfirmAsync sends the command to the server and turns any returned reason into
 * validation messages on the form.
 */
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

public class InsulationSleeveForm : ComponentBase
{
    /// <summary>
    /// Replaced by the instance captured when the form content renders, so ConfirmAsync reports
    /// into the rendered validator.
    /// </summary>
    private CustomValidation _customValidation = new();

    [Inject]
    private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;


    [Parameter, EditorRequired]
    public required CreateOrUpdateInsulationSleeveCommand Model { get; set; }

    [Parameter]
    public required InsulationSleeveDto InsulationSleeveDto { get; set; }

    /// <summary>
    /// False when no DTO is supplied, which keeps the electrode editable.
    /// </summary>
    private bool IsPreAssembled => InsulationSleeveDto?.IsPreAssembled ?? false;

    [Inject]
    private IServerConnection ServerConnection { get; set; } = null!;

    /// <summary>
    /// Sequence numbers are fixed per source position so the renderer can diff frames between
    /// renders and must not be reused for a different element.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        builder.AddComponentParameter(1, "Model", Model);
        // The EditContext argument is ignored and the BuildFormContent method group serves as the
        // child RenderFragment.
        builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
        // Held so ConfirmAsync can reach the form's Model. It is only set after the first render,
        // so ConfirmAsync must not run before then.
        builder.AddComponentReferenceCapture(71, value => _editForm = (EditForm)value);
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CustomValidation>(3);
        builder.AddComponentReferenceCapture(4, value => _customValidation = (CustomValidation)value);
        builder.CloseComponent();

        builder.OpenComponent<TechnicalErrorSummary>(6);
        // Excludes the error for Model's Name property from the technical error summary.
        builder.AddComponentParameter(7, "PropertiesNotToShow", new List<(object, string)> { (Model, "Name") });
        builder.CloseComponent();

        builder.OpenComponent<HxInputText>(9);
        builder.AddComponentParameter(10, "Label", "Name");
        builder.AddComponentParameter(11, "Value", Model.Name);
        builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Name = value));
        builder.AddComponentParameter(13, "ValueExpression", (Expression<Func<string>>)(() => Model.Name));
        builder.CloseComponent();

        builder.OpenComponent<HxInputText>(15);
        builder.AddComponentParameter(16, "Label", "Part Number");
        builder.AddComponentParameter(17, "Value", Model.PartNumber);
        builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.PartNumber = value));
        builder.AddComponentParameter(19, "ValueExpression", (Expression<Func<string>>)(() => Model.PartNumber));
        builder.CloseComponent();

        // Three states: with no electrode a search box is shown. With an ID and a loaded DTO, the
        // name is shown. With an ID whose DTO has not loaded yet, nothing is rendered for the
        // electrode.
        if (Model.ElectrodeId is null)
        {
            builder.OpenComponent<SubscriptionSearchBox<ElectrodeDto>>(20);
            // Builds a fresh electrode list query from each search string typed into the box.
            builder.AddComponentParameter(21, "ListQuery",
                new Func<string, IListQuery<ElectrodeDto>>(searchString => new ListElectrodesQuery { SearchString = searchString }));
            builder.AddComponentParameter(22, "Placeholder", "Select Electrode");
            builder.AddComponentParameter(23, "Label", "Embedded Electrode R");
            builder.AddComponentParameter(24, "OnItemSelected", EventCallback.Factory.Create<ElectrodeDto>(this, OnSelectionChanged));
            builder.AddAttribute(25, "ItemTemplate", (RenderFragment<ElectrodeDto>)(dto => itemBuilder =>
            {
                itemBuilder.OpenElement(26, "div");
                itemBuilder.AddAttribute(27, "class", "testcell-components__selection-cell");
                itemBuilder.AddContent(28, dto.Name);
                itemBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        else if (_electrodeDto is not null)
        {
            builder.OpenElement(29, "div");
            builder.AddMarkupContent(30, "<label class=\"form-label\">Embedded Electrode R</label>");
            builder.OpenElement(31, "div");
            // For a pre-assembled sleeve the name is greyed and the remove button is left out, so
            // the electrode cannot be changed here.
            builder.AddAttribute(32, "class", IsPreAssembled ? "text-muted" : "");
            builder.AddContent(33, _electrodeDto.Name);
            if (!IsPreAssembled)
            {
                builder.OpenComponent<ElButton>(34);
                builder.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRemoveMaterial));
                builder.AddComponentParameter(36, "Icon", FontAwesomeIcon.ArrowUpFromBracket);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenComponent<HxInputTextArea>(37);
        builder.AddComponentParameter(38, "Label", "Description");
        builder.AddComponentParameter(39, "InputCssClass", "testcell-components__dialog-description");
        builder.AddComponentParameter(40, "Value", Model.Description);
        builder.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Description = value));
        builder.AddComponentParameter(42, "ValueExpression", (Expression<Func<string>>)(() => Model.Description));
        builder.CloseComponent();

        // When an image is present it is shown with a delete button. When there is none, a drop
        // zone is shown, so clearing the image switches to the drop zone on the next render.
        if (Model.ImageBase64 is not null)
        {
            builder.OpenElement(43, "div");
            builder.AddMarkupContent(44, "<label class=\"form-label\">Image</label>");
            builder.OpenComponent<ElButton>(45);
            builder.AddComponentParameter(46, "CssClass", "align-top");
            builder.AddComponentParameter(47, "Icon", FontAwesomeIcon.TrashCan);
            builder.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClearImage));
            builder.CloseComponent();
            builder.OpenComponent<DynamicFieldImage>(50);
            builder.AddComponentParameter(51, "CssClass", "form-control");
            builder.AddComponentParameter(52, "ImageCss", "testcell-components__image-dialog");
            builder.AddComponentParameter(53, "Base64", Model.ImageBase64);
            builder.AddComponentParameter(54, "Base64Changed", EventCallback.Factory.Create<string>(this, value => Model.ImageBase64 = value));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(55, "div");
            builder.AddMarkupContent(56, "<label class=\"form-label\">Image (max. 5MB)</label>");
            // Set by OnDragAsync after a rejected file and cleared by the next accepted one.
            if (_dropZoneError)
            {
                builder.OpenComponent<ElError>(57);
                builder.AddAttribute(58, "ChildContent", (RenderFragment)(errorBuilder =>
                    errorBuilder.AddContent(59, "File size exceeded or an unsupported image type")));
                builder.CloseComponent();
            }
            builder.OpenComponent<HxInputFileDropZone>(60);
            builder.AddComponentParameter(61, "Accept", ImageHelper.SupportedImageTypes);
            builder.AddComponentParameter(62, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnDragAsync));
            builder.AddAttribute(63, "NoFilesTemplate", (RenderFragment)(templateBuilder =>
            {
                templateBuilder.OpenElement(64, "div");
                templateBuilder.AddAttribute(65, "class", "display-6 text-center");
                templateBuilder.OpenComponent<HxIcon>(66);
                templateBuilder.AddComponentParameter(67, "Icon", (IconBase)FontAwesomeIcon.Image);
                templateBuilder.CloseComponent();
                templateBuilder.CloseElement();
                templateBuilder.AddMarkupContent(69, "<div>Drop Image</div>");
            }));
            builder.AddComponentReferenceCapture(70, value => _dropZone = (HxInputFileDropZone)value);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Runs on every parameter update and keeps _electrodeDto in step with Model.ElectrodeId. For
    /// example, an ID of 5 fetches electrode 5, while a null ID clears the cached DTO so the search
    /// box path renders.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (Model.ElectrodeId is not null)
        {
            var result = await ErrorHandledServerConnection
                .QueryAsync(new GetElectrodeQuery { ElectrodeId = Model.ElectrodeId.Value })
                .ConfigureAwait(false);
            // Takes result.Value as returned. If the query yields no value, the DTO stays null and
            // the electrode section renders nothing.
            _electrodeDto = result.Value;
        }
        else
        {
            _electrodeDto = null;
        }
    }

    /// <summary>
    /// The command is passed in instead of read from Model, yet the validation messages are
    /// attached to the form's Model. The server result is returned to the caller unchanged after
    /// its reason is applied.
    /// </summary>
    public async Task<ICommandResultDto> ConfirmAsync(CreateOrUpdateInsulationSleeveCommand command)
    {
        var commandResultDto = await ServerConnection
            .ExecuteAsync(command)
            .ConfigureAwait(false);
        // Maps the server's rejection reason onto field validation messages so they appear next to
        // the inputs.
        _customValidation.ApplyReasonAsValidation(_editForm.Model!, commandResultDto.GetReasonForCompatibility());
        return commandResultDto;
    }

    private EditForm _editForm = null!;
    private ElectrodeDto? _electrodeDto;

    private HxInputFileDropZone _dropZone = null!;
    private bool _dropZoneError;

    /// <summary>
    /// Rejects unsupported files by resetting the drop zone and raising the error flag. An accepted
    /// file replaces the image with its Base64 form, which switches rendering to the image preview.
    /// </summary>
    private async Task OnDragAsync(InputFileChangeEventArgs ev)
    {
        try
        {
            var browserFile = ev.File;
            if (!ImageHelper.IsSupportedImage(browserFile))
            {
                await _dropZone.ResetAsync().ConfigureAwait(false);
                _dropZoneError = true;
                return;
            }

            _dropZoneError = false;
            Model.ImageBase64 = await ImageHelper.LoadAsBase64Async(browserFile);
        }
        catch (InvalidOperationException)
        {
        }
    }

    private void OnClearImage() => Model.ImageBase64 = null;

    /// <summary>
    /// Sets both the ID and the DTO so the chosen name shows at once without waiting for a server
    /// query.
    /// </summary>
    private void OnSelectionChanged(ElectrodeDto dto)
    {
        Model.ElectrodeId = dto.Id;
        _electrodeDto = dto;
    }

    /// <summary>
    /// Clearing both values brings the search box back on the next render.
    /// </summary>
    private void OnRemoveMaterial()
    {
        Model.ElectrodeId = null;
        _electrodeDto = null;
    }
}
