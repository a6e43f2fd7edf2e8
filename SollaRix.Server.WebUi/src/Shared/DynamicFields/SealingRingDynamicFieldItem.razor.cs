/*
 * Shows one sealing-ring field either read-only or, in edit mode, as an image, a label and a
 * picker. The picker is either a search box for choosing a ring or the chosen ring's name with a
 * button that clears it. The search box asks the server connection for up to ten matching rings
 * per query. Choosing a ring, or creating one through the cascaded requested-material context,
 * writes a reference into Field.Value in place and updates the cached image id. Every parameter
 * set triggers a fresh ring lookup, so the image follows whatever Field.Value holds when the
 * parent re-renders.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Shared.DynamicFields;

public class SealingRingDynamicFieldItem : ComponentBase
{
    /// <summary>
    /// Image id passed to DynamicFieldImage; set by the lookup in OnParametersSetAsync and by
    /// select and remove, and falls back to Guid.Empty when there is no ring or no image.
    /// </summary>
    private Guid? _imageId;

    [Parameter] public required SealingRingDynamicField Field { get; set; }

    [Parameter] public bool EditMode { get; set; }

    [Parameter] public EventCallback<SealingRingDynamicField> FieldChanged { get; set; }

    [Inject] private IErrorHandledServerConnection ServerConnection { get; set; } = null!;

    /// <summary>
    /// Null when no ancestor cascades a context; the plus button is then not rendered, and OnNew,
    /// which dereferences it unchecked, is only reachable through that button.
    /// </summary>
    [CascadingParameter] private RequestedMaterialContext RequestedMaterialContext { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (EditMode)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dynamic-field-item__container--edit-mode");
            // When Style is null the custom property ends up with an empty value after the colon.
            builder.AddAttribute(2, "style", "--definition-color: " + Field.Definition.Style?.Color);

            builder.OpenComponent<DynamicFieldImage>(3);
            builder.AddComponentParameter(4, "ImageId", _imageId);
            builder.AddComponentParameter(5, "CssClass", "dynamic-field-item__image-container");
            builder.AddComponentParameter(6, "ImageCss", "dynamic-field-item__image");
            builder.CloseComponent();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "dynamic-field-item__field-name");
            builder.AddContent(10, Field.Definition.Name);
            builder.AddContent(11, ":");
            builder.CloseElement();

            // The search box is shown only while no ring is referenced; once OnFieldSelected sets
            // Field.Value, the next render switches to the chosen-ring view.
            if (Field.Value == null)
            {
                builder.OpenComponent<HxSearchBox<SealingRingDto>>(12);
                builder.AddComponentParameter(13, "DataProvider", new SearchBoxDataProviderDelegate<SealingRingDto>(ProvideSearchResultsAsync));
                builder.AddComponentParameter(14, "Placeholder", "Select " + Field.Definition.Name);
                // A minimum length of zero lets the box call the provider before anything is
                // typed.
                builder.AddComponentParameter(15, "MinimumLength", (int?)0);
                // After a pick the typed query text is cleared rather than replaced with the item.
                builder.AddComponentParameter(16, "ItemSelectionBehavior", (SearchBoxItemSelectionBehavior?)SearchBoxItemSelectionBehavior.SelectAndClearTextQuery);
                builder.AddComponentParameter(17, "CssClass", "dynamic-field-item__selection limited-dropdown-10");
                builder.AddComponentParameter(18, "ItemCssClass", "dynamic-field-item__selection-item");
                builder.AddComponentParameter(19, "SearchIconPlacement", (SearchBoxSearchIconPlacement?)SearchBoxSearchIconPlacement.Start);
                builder.AddComponentParameter(20, "InputSize", (InputSize?)InputSize.Small);
                builder.AddComponentParameter(21, "OnItemSelected", EventCallback.Factory.Create<SealingRingDto>(this, OnFieldSelected));
                builder.AddAttribute(22, "ItemTemplate", (RenderFragment<SealingRingDto>)(component => itemBuilder =>
                {
                    itemBuilder.OpenElement(23, "div");
                    itemBuilder.AddContent(24, component.Name);
                    itemBuilder.CloseElement();
                }));
                builder.AddAttribute(25, "InputGroupStartTemplate", (RenderFragment)(startBuilder =>
                {
                    // Evaluated at render time of the fragment, so the plus button appears only
                    // when a context is cascaded.
                    if (RequestedMaterialContext != null)
                    {
                        startBuilder.OpenComponent<ElButton>(26);
                        startBuilder.AddComponentParameter(27, "Size", ButtonSize.Small);
                        startBuilder.AddComponentParameter(28, "Icon", FontAwesomeIcon.PlusLarge);
                        startBuilder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNew));
                        startBuilder.AddComponentParameter(30, "Color", ThemeColor.Light);
                        startBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
            else
            {
                // This icon serves as the remove action for the chosen ring.
                IconBase removeIcon = FontAwesomeIcon.ArrowUpFromBracket;

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "dynamic-field-item__selected");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "dynamic-field-item__field-value");
                builder.AddContent(35, Field.Value.ComponentName);
                builder.CloseElement();
                builder.OpenComponent<HxButton>(37);
                builder.AddComponentParameter(38, "Icon", removeIcon);
                builder.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRemoveComponent));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            return;
        }

        // Read-only branch: a missing ring shows "-" instead of a name.
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "dynamic-field-item__container");
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "dynamic-field-item__field-name");
        builder.AddAttribute(44, "style", "--definition-color: " + Field.Definition.Style?.Color + ";");
        builder.AddContent(45, Field.Definition.Name);
        builder.AddContent(46, ":");
        builder.CloseElement();
        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "dynamic-field-item__field-value");
        builder.AddContent(50, Field.Value?.ComponentName ?? "-");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Hands an empty create command to the context along with a callback. An error result returns
    /// early, leaving the field unchanged and the context uncleared. Otherwise the new id is read
    /// from the result, the ring is fetched, and the field is updated on the renderer's thread.
    /// </summary>
    private void OnNew()
    {
        RequestedMaterialContext.SetMaterial(new CreateOrUpdateSealingRingCommand{  },
                                                        async (result) =>
                                                        {
                                                            if (result.HasErrorForCompatibility())
                                                                return;

                                                            // Relies on a successful result being an
                                                            // EntityCommandResultDto and on the query returning
                                                            // a value, as the cast and the null-forgiving Value
                                                            // below show.
                                                            var sealingRing = await ServerConnection.QueryAsync(new GetSealingRingQuery
                                                            {
                                                                SealingRingId = ((EntityCommandResultDto)result).EntityId
                                                            }).ConfigureAwait(false);
                                                            // The awaits use ConfigureAwait(false), so the
                                                            // continuation may be off the renderer's context.
                                                            // InvokeAsync brings the field update, the context
                                                            // clear and StateHasChanged back onto it.
                                                            await InvokeAsync(() =>
                                                            {
                                                                OnFieldSelected(sealingRing.Value!);
                                                                RequestedMaterialContext.Clear();
                                                                StateHasChanged();
                                                            }).ConfigureAwait(false);
                                                        });
    }

    /// <summary>
    /// Runs on every parameter set. With no ring, the query is still sent with Guid.Empty as the
    /// id.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
		var fetchMaterialResult = await ServerConnection.QueryAsync(new GetSealingRingQuery
														{
															SealingRingId = Field.Value?.ComponentId ?? Guid.Empty
														}).ConfigureAwait(false);

		// A null result value or null image id both give Guid.Empty. This also overwrites any id
		// set by OnFieldSelected whenever parameters are set again.
		_imageId = fetchMaterialResult.Value?.ComponentImageId ?? Guid.Empty;

    }

    /// <summary>
    /// Requests page 0 with a page size of 10, filtered by the typed text.
    /// </summary>
    private async Task<SearchBoxDataProviderResult<SealingRingDto>> ProvideSearchResultsAsync(SearchBoxDataProviderRequest request)
    {
        var fetchMaterialsResult = await ServerConnection.QueryListAsync(new ListSealingRingsQuery
        {
            SearchString = request.UserInput,
            CurrentPage = 0,
            PageSize = 10,
        }).ConfigureAwait(false);

        // A failed query or a missing list becomes an empty array, so the box shows no items
        // rather than receiving null.
        var foundMaterials = fetchMaterialsResult.Value?.Items ?? [];

        return new SearchBoxDataProviderResult<SealingRingDto>
        {
            Data = foundMaterials
        };
    }

    /// <summary>
    /// Reached from the search box's OnItemSelected, where the EventCallback re-renders, and from
    /// OnNew, which calls StateHasChanged itself. The reference keeps only the id and name.
    /// </summary>
    private void OnFieldSelected(SealingRingDto dto)
    {
        Field.Value = new ComponentReferenceDynamicField(dto.Id, dto.Name);
        _imageId = dto.ComponentImageId ?? Guid.Empty;
    }

    /// <summary>
    /// Clearing both makes the next render show the search box and an empty image.
    /// </summary>
    private void OnRemoveComponent()
    {
        Field.Value = null;
        _imageId = Guid.Empty;
    }
}
