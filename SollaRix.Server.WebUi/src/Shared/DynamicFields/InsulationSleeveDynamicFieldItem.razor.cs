/*
 * Renders one dynamic field as two linked rows: an insulation sleeve and an "Electrode R"
 * electrode, each with a picker in edit mode and plain text otherwise. Whenever parameters are
 * set, the component asks the server for the chosen sleeve and electrode to get their image ids
 * and the sleeve's pre-assembled flag. Selection and removal handlers write straight into the
 * shared Field object and the private image and flag fields, which the next render reads. When a
 * sleeve is pre-assembled, its electrode comes from the sleeve and cannot be picked or removed on
 * its own. The plus buttons hand a create command to RequestedMaterialContext; its callback later
 * loads the new entity and selects it on the renderer's thread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Shared.DynamicFields;

/// <summary>
/// The render tree is built by hand, so each sequence number is a fixed literal and the lambdas for
/// the item and start templates reuse numbers within their own builders.
/// </summary>
public class InsulationSleeveDynamicFieldItem : ComponentBase
{
    /// <summary>
    /// Selection handlers change SleeveValue and ElectrodeValue on this object in place, so the
    /// parent sees the change through the shared reference.
    /// </summary>
    [Parameter]
    public required InsulationSleeveDynamicField Field { get; set; }

    /// <summary>
    /// Chooses between the editable layout, with search boxes and remove buttons, and the read-only
    /// layout of name and value pairs.
    /// </summary>
    [Parameter]
    public bool EditMode { get; set; }

    [Parameter]
    public EventCallback<InsulationSleeveDynamicField> FieldChanged { get; set; }

    [Inject]
    private IErrorHandledServerConnection ServerConnection { get; set; } = null!;

    /// <summary>
    /// Optional cascading value; when it is null the plus buttons are not rendered, and the OnNew
    /// handlers rely on that for their null-forgiving access.
    /// </summary>
    [CascadingParameter]
    private RequestedMaterialContext? RequestedMaterialContext { get; set; }

    /// <summary>
    /// Guid.Empty rather than null is stored when no image is known, so DynamicFieldImage always
    /// gets a non-null id after the first load.
    /// </summary>
    private Guid? _imageId;
    private Guid? _electrodeImageId;
    /// <summary>
    /// Taken from the selected sleeve; it hides the electrode picker and its remove button, and
    /// decides whether removing the sleeve also removes the electrode.
    /// </summary>
    private bool _preAssembled;

    private const string ElectrodeFieldName = "Electrode R";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (EditMode)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dynamic-field-item__container--edit-mode");
            // When the definition has no style, the concatenation yields the property name with an
            // empty value.
            builder.AddAttribute(2, "style", "--definition-color: " + Field.Definition.Style?.Color);

            builder.OpenComponent<DynamicFieldImage>(3);
            builder.AddComponentParameter(4, "ImageId", _imageId);
            builder.AddComponentParameter(5, "CssClass", "dynamic-field-item__image-container");
            builder.AddComponentParameter(6, "ImageCss", "dynamic-field-item__image");
            builder.CloseComponent();

            builder.AddMarkupContent(7, "\n\n\t\t");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "dynamic-field-item__field-name");
            builder.AddContent(10, Field.Definition.Name);
            builder.AddMarkupContent(11, ":\n\t\t");
            builder.CloseElement();

            // With no sleeve chosen a search box is shown; once one is chosen it is replaced by
            // its name and a button that clears it.
            if (Field.SleeveValue is null)
            {
                builder.OpenComponent<HxSearchBox<InsulationSleeveDto>>(12);
                builder.AddComponentParameter(13, "DataProvider",
                    new SearchBoxDataProviderDelegate<InsulationSleeveDto>(ProvideSearchResultsAsync));
                builder.AddComponentParameter(14, "Placeholder", "Select " + Field.Definition.Name);
                // A minimum length of zero lets the box query on empty input, so the full list
                // appears before the user types.
                builder.AddComponentParameter(15, "MinimumLength", (int?)0);
                builder.AddComponentParameter(16, "ItemSelectionBehavior",
                    (SearchBoxItemSelectionBehavior?)SearchBoxItemSelectionBehavior.SelectAndClearInput);
                builder.AddComponentParameter(17, "CssClass", "dynamic-field-item__selection");
                builder.AddComponentParameter(18, "ItemCssClass", "dynamic-field-item__selection-item");
                builder.AddComponentParameter(19, "SearchIconPlacement",
                    (SearchBoxSearchIconPlacement?)SearchBoxSearchIconPlacement.Start);
                builder.AddComponentParameter(20, "InputSize", (InputSize?)InputSize.Small);
                // The handler is async because choosing a pre-assembled sleeve also loads the
                // electrode image from the server.
                builder.AddComponentParameter(21, "OnItemSelected",
                    EventCallback.Factory.Create<InsulationSleeveDto>(this,
                        new Func<InsulationSleeveDto, Task>(OnFieldSelectedAsync)));
                builder.AddAttribute(22, "ItemTemplate", (RenderFragment<InsulationSleeveDto>)(component => itemBuilder =>
                {
                    itemBuilder.OpenElement(23, "div");
                    itemBuilder.AddContent(24, component.Name);
                    itemBuilder.CloseElement();
                }));
                // The start slot holds a create button only when a RequestedMaterialContext is
                // cascaded in; otherwise it renders nothing.
                builder.AddAttribute(25, "InputGroupStartTemplate", (RenderFragment)(startBuilder =>
                {
                    if (RequestedMaterialContext is not null)
                    {
                        startBuilder.OpenComponent<ElButton>(26);
                        startBuilder.AddComponentParameter(27, "Size", ButtonSize.Small);
                        startBuilder.AddComponentParameter(28, "Icon", FontAwesomeIcon.PlusLarge);
                        startBuilder.AddComponentParameter(29, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this, OnNewInsulationSleeve));
                        startBuilder.AddComponentParameter(30, "Color", ThemeColor.Light);
                        startBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "dynamic-field-item__selected");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "dynamic-field-item__field-value");
                builder.AddContent(35, Field.SleeveValue.ComponentName);
                builder.CloseElement();
                builder.AddMarkupContent(36, "\n\t\t\t\t");
                builder.OpenComponent<HxButton>(37);
                builder.AddComponentParameter(38, "Icon", FontAwesomeIcon.ArrowUpFromBracket);
                builder.AddComponentParameter(39, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, OnRemoveInsulationSleeve));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Closes the sleeve container, so the electrode block below is a sibling row rather
            // than nested inside it.
            builder.CloseElement();

            // The electrode row is hidden only for a pre-assembled sleeve that has no electrode. A
            // pre-assembled sleeve with an electrode shows it read-only, and a sleeve that is not
            // pre-assembled shows either the picker or the chosen electrode.
            if (Field.ElectrodeValue is not null || !_preAssembled)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "dynamic-field-item__container--edit-mode");
                // The electrode row has no field definition of its own, so it uses a fixed black
                // color instead of a definition style.
                builder.AddAttribute(42, "style", "--definition-color: #000000");

                builder.OpenComponent<DynamicFieldImage>(43);
                builder.AddComponentParameter(44, "ImageId", _electrodeImageId);
                builder.AddComponentParameter(45, "CssClass", "dynamic-field-item__image-container");
                builder.AddComponentParameter(46, "ImageCss", "dynamic-field-item__image");
                builder.CloseComponent();

                builder.AddMarkupContent(47, "\n\n\t\t\t");
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "dynamic-field-item__field-name");
                builder.AddContent(50, ElectrodeFieldName);
                builder.AddMarkupContent(51, ":\n\t\t\t");
                builder.CloseElement();

                // Given the outer condition, the else branch here is reached only when an
                // electrode is set, whether or not the sleeve is pre-assembled.
                if (Field.ElectrodeValue is null && !_preAssembled)
                {
                    builder.OpenComponent<HxSearchBox<ElectrodeDto>>(52);
                    builder.AddComponentParameter(53, "DataProvider",
                        new SearchBoxDataProviderDelegate<ElectrodeDto>(ProvideElectrodeSearchResultsAsync));
                    builder.AddComponentParameter(54, "Placeholder", "Select Electrode R");
                    builder.AddComponentParameter(55, "MinimumLength", (int?)0);
                    builder.AddComponentParameter(56, "ItemSelectionBehavior",
                        (SearchBoxItemSelectionBehavior?)SearchBoxItemSelectionBehavior.SelectAndClearInput);
                    builder.AddComponentParameter(57, "CssClass", "dynamic-field-item__selection limited-dropdown-10");
                    builder.AddComponentParameter(58, "ItemCssClass", "dynamic-field-item__selection-item");
                    builder.AddComponentParameter(59, "SearchIconPlacement",
                        (SearchBoxSearchIconPlacement?)SearchBoxSearchIconPlacement.Start);
                    builder.AddComponentParameter(60, "InputSize", (InputSize?)InputSize.Small);
                    builder.AddComponentParameter(61, "OnItemSelected",
                        EventCallback.Factory.Create<ElectrodeDto>(this,
                            new Action<ElectrodeDto>(OnElectrodeFieldSelected)));
                    builder.AddAttribute(62, "ItemTemplate", (RenderFragment<ElectrodeDto>)(component => itemBuilder =>
                    {
                        itemBuilder.OpenElement(63, "div");
                        itemBuilder.AddContent(64, component.Name);
                        itemBuilder.CloseElement();
                    }));
                    builder.AddAttribute(65, "InputGroupStartTemplate", (RenderFragment)(startBuilder =>
                    {
                        if (RequestedMaterialContext is not null)
                        {
                            startBuilder.OpenComponent<ElButton>(66);
                            startBuilder.AddComponentParameter(67, "Size", ButtonSize.Small);
                            startBuilder.AddComponentParameter(68, "Icon", FontAwesomeIcon.PlusLarge);
                            startBuilder.AddComponentParameter(69, "OnClick",
                                EventCallback.Factory.Create<MouseEventArgs>(this, OnNewElectrode));
                            startBuilder.AddComponentParameter(70, "Color", ThemeColor.Light);
                            startBuilder.CloseComponent();
                        }
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenElement(71, "div");
                    builder.AddAttribute(72, "class", "dynamic-field-item__selected");
                    builder.OpenElement(73, "div");
                    builder.AddAttribute(74, "class", "dynamic-field-item__field-value");
                    builder.AddContent(75, Field.ElectrodeValue?.ComponentName ?? "-");
                    builder.CloseElement();
                    // A pre-assembled electrode belongs to its sleeve, so it gets no remove
                    // button; it is cleared through OnRemoveInsulationSleeve instead.
                    if (!_preAssembled)
                    {
                        builder.OpenComponent<HxButton>(76);
                        builder.AddComponentParameter(77, "Icon", FontAwesomeIcon.ArrowUpFromBracket);
                        builder.AddComponentParameter(78, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this, OnRemoveElectrode));
                        builder.CloseComponent();
                    }

                    builder.CloseElement();
                }

                builder.CloseElement();
            }
        }
        else
        {
            // Read-only layout: the definition color is applied to the name element here rather
            // than to the container, and an unset sleeve shows "-".
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "dynamic-field-item__container");
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "dynamic-field-item__field-name");
            builder.AddAttribute(83, "style", "--definition-color: " + Field.Definition.Style?.Color + ";");
            builder.AddContent(84, Field.Definition.Name);
            builder.AddMarkupContent(85, ":\n\t\t");
            builder.CloseElement();
            builder.AddMarkupContent(86, "\n\t\t");
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "dynamic-field-item__field-value");
            builder.AddContent(89, Field.SleeveValue?.ComponentName ?? "-");
            builder.CloseElement();
            builder.CloseElement();

            // The electrode row appears in read-only mode only when an electrode is set.
            if (Field.ElectrodeValue is not null)
            {
                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "class", "dynamic-field-item__container");
                builder.OpenElement(92, "div");
                builder.AddAttribute(93, "class", "dynamic-field-item__field-name");
                builder.AddAttribute(94, "style", "--definition-color: #000000");
                builder.AddContent(95, ElectrodeFieldName);
                builder.AddMarkupContent(96, ":\n\t\t\t");
                builder.CloseElement();
                builder.AddMarkupContent(97, "\n\t\t\t");
                builder.OpenElement(98, "div");
                builder.AddAttribute(99, "class", "dynamic-field-item__field-value");
                builder.AddContent(100, Field.ElectrodeValue?.ComponentName ?? "-");
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        // With no sleeve set the query uses Guid.Empty; a null result then gives an empty image id
        // and a false pre-assembled flag. This runs on every parameter set, so a re-render by the
        // parent replaces local state with server values.
        var insulationSleeveDto =
            (await ServerConnection.QueryAsync(new GetInsulationSleeveQuery
                { InsulationSleeveId = Field.SleeveValue?.ComponentId ?? Guid.Empty }).ConfigureAwait(false)).Value;
        _imageId = insulationSleeveDto?.ComponentImageId ?? Guid.Empty;

        _preAssembled = insulationSleeveDto?.IsPreAssembled ?? false;

        // Runs after the sleeve lookup and reads the current Field.ElectrodeValue, querying with
        // Guid.Empty when none is set.
        _electrodeImageId = await GetElectrodeImageIdAsync().ConfigureAwait(false);
    }

    private async Task<SearchBoxDataProviderResult<InsulationSleeveDto>> ProvideSearchResultsAsync(
        SearchBoxDataProviderRequest request)
    {
        // The full sleeve list is fetched on each search request and filtered here, not on the
        // server.
        var insulationSleevesList = (await ServerConnection.QueryListAsync(new ListInsulationSleeveQuery())
            .ConfigureAwait(false)).Value;
        var items = insulationSleevesList?.Items ?? [];

        var searchString = request.UserInput;

        // Blank or whitespace input returns the whole list, which the zero MinimumLength relies
        // on.
        if (string.IsNullOrWhiteSpace(searchString))
        {
            return new SearchBoxDataProviderResult<InsulationSleeveDto>
            {
                Data = items
            };
        }

        // Case-insensitive substring match on the name; for example, input "sle" keeps a sleeve
        // named "Sleeve A" and drops "Tube B".
        items = items.Where(i => i.Name.Contains(searchString, StringComparison.InvariantCultureIgnoreCase)).ToArray();
        return new SearchBoxDataProviderResult<InsulationSleeveDto>
        {
            Data = items
        };
    }

    private async Task<SearchBoxDataProviderResult<ElectrodeDto>> ProvideElectrodeSearchResultsAsync(
        SearchBoxDataProviderRequest request)
    {
        // Unlike sleeves, electrodes are filtered on the server, and only the first page of ten
        // results is asked for.
        var electrodesList = (await ServerConnection.QueryListAsync(new ListElectrodesQuery
        {
            SearchString = request.UserInput,
            CurrentPage = 0,
            PageSize = 10
        }).ConfigureAwait(false)).Value;
        var items = electrodesList?.Items ?? [];

        return new SearchBoxDataProviderResult<ElectrodeDto>
        {
            Data = items
        };
    }

    /// <summary>
    /// Shared by OnParametersSetAsync and OnFieldSelectedAsync; it reads Field.ElectrodeValue, so
    /// callers must set that before calling it.
    /// </summary>
    private async Task<Guid?> GetElectrodeImageIdAsync()
    {
        var electrode =
            (await ServerConnection.QueryAsync(new GetElectrodeQuery
                { ElectrodeId = Field.ElectrodeValue?.ComponentId ?? Guid.Empty }).ConfigureAwait(false)).Value;
        return electrode?.ComponentImageId ?? Guid.Empty;
    }

    /// <summary>
    /// Fills the sleeve value, flag and image from the chosen DTO; a sleeve that is not
    /// pre-assembled leaves any chosen electrode in place.
    /// </summary>
    private async Task OnFieldSelectedAsync(InsulationSleeveDto dto)
    {
        Field.SleeveValue = new ComponentReferenceDynamicField(dto.Id, dto.Name);
        _preAssembled = dto.IsPreAssembled;
        _imageId = dto.ComponentImageId ?? Guid.Empty;

        if (_preAssembled)
        {
            // For a pre-assembled sleeve, its embedded electrode replaces whatever electrode was
            // chosen before, or clears it when the sleeve has none.
            Field.ElectrodeValue = dto.Electrode is null
                ? null
                : new ComponentReferenceDynamicField(
                    dto.Electrode.ElectrodeId,
                    dto.Electrode.Name);

            // Must come after ElectrodeValue is set so that the lookup uses the electrode just
            // taken from the sleeve.
            _electrodeImageId = await GetElectrodeImageIdAsync().ConfigureAwait(false);
        }
    }

    private void OnElectrodeFieldSelected(ElectrodeDto dto)
    {
        Field.ElectrodeValue = new ComponentReferenceDynamicField(dto.Id, dto.Name);
        _electrodeImageId = dto.ComponentImageId ?? Guid.Empty;
    }

    /// <summary>
    /// The flag is checked before it is reset, so a pre-assembled sleeve takes its electrode with
    /// it while a separately chosen electrode is kept.
    /// </summary>
    private void OnRemoveInsulationSleeve()
    {
        if (_preAssembled)
        {
            OnRemoveElectrode();
        }

        Field.SleeveValue = null;
        _preAssembled = false;
        _imageId = Guid.Empty;
    }

    private void OnRemoveElectrode()
    {
        Field.ElectrodeValue = null;
        _electrodeImageId = Guid.Empty;
    }

    /// <summary>
    /// Hands a new sleeve command to the context together with a callback that runs later with the
    /// command result. If the result has no error, the callback casts it to EntityCommandResultDto
    /// to get the new id, loads the sleeve and selects it as if it had been picked.
    /// </summary>
    private void OnNewInsulationSleeve()
    {
        RequestedMaterialContext!.SetMaterial(new CreateOrUpdateInsulationSleeveCommand(),
            async result =>
            {
                if (!result.HasErrorForCompatibility())
                {
                    var sleeve = await ServerConnection.QueryAsync(new GetInsulationSleeveQuery
                    {
                        InsulationSleeveId = ((EntityCommandResultDto)result).EntityId
                    }).ConfigureAwait(false);

                    // The callback is not a UI event, so InvokeAsync moves the work onto the
                    // renderer's context and StateHasChanged is called by hand; the context is
                    // cleared once the selection is applied.
                    await InvokeAsync(async () =>
                    {
                        await OnFieldSelectedAsync(sleeve.Value);
                        RequestedMaterialContext.Clear();
                        StateHasChanged();
                    }).ConfigureAwait(false);
                }
            });
    }

    /// <summary>
    /// Same flow as OnNewInsulationSleeve for electrodes, except that the selection step is
    /// synchronous and so the InvokeAsync delegate is not async.
    /// </summary>
    private void OnNewElectrode()
    {
        RequestedMaterialContext!.SetMaterial(new CreateOrUpdateElectrodeCommand(),
            async result =>
            {
                if (!result.HasErrorForCompatibility())
                {
                    var electrode = await ServerConnection.QueryAsync(new GetElectrodeQuery
                    {
                        ElectrodeId = ((EntityCommandResultDto)result).EntityId
                    }).ConfigureAwait(false);

                    await InvokeAsync(() =>
                    {
                        OnElectrodeFieldSelected(electrode.Value);
                        RequestedMaterialContext.Clear();
                        StateHasChanged();
                    }).ConfigureAwait(false);
                }
            });
    }
}
