/*
 * Displays and edits one electrode dynamic field. In read mode it shows the field's name and the
 * referenced electrode's name, or "-" when none is set. In edit mode it adds the electrode image
 * and either a search box for picking an electrode or the current pick with a button to clear it.
 * Selecting, creating or removing an electrode writes the new value straight into the Field object
 * supplied by the parent. Whenever parameters are set, the electrode is fetched to find its image
 * id, which is kept in _imageId and passed to the image component.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;

namespace SollaRix.Server.WebUi.Shared.DynamicFields;

public class ElectrodeDynamicFieldItem : ComponentBase
{
	/// <summary>
	/// Null until the first parameter load finishes; afterwards Guid.Empty marks no image, both
	/// after a lookup without result and after removing the component.
	/// </summary>
	private Guid? _imageId = null;

	[Parameter, EditorRequired] public required ElectrodeDynamicField Field { get; set; }

	[Parameter] public bool EditMode { get; set; }

	[Parameter] public EventCallback<ElectrodeDynamicField> FieldChanged { get; set; }

	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; }

	[CascadingParameter] private RequestedMaterialContext RequestedMaterialContext { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (EditMode)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "dynamic-field-item__container--edit-mode");
			// With no style on the definition the result is "--definition-color: " with an empty
			// value.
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

			// A null value switches to the search box; once OnFieldSelected sets a value, the next
			// render shows the selected-name view instead.
			if (Field.Value == null)
			{
				builder.AddMarkupContent(12, "<style></style>\n\t\t\t");
				builder.OpenComponent<HxSearchBox<ElectrodeDto>>(13);
				builder.AddComponentParameter(14, "DataProvider", new SearchBoxDataProviderDelegate<ElectrodeDto>(ProvideSearchResultsAsync));
				builder.AddComponentParameter(15, "Placeholder", "Select " + Field.Definition.Name);
				// A minimum length of 0 allows the data provider to be queried with empty input.
				builder.AddComponentParameter(16, "MinimumLength", (int?)0);
				builder.AddComponentParameter(17, "ItemSelectionBehavior", (SearchBoxItemSelectionBehavior?)SearchBoxItemSelectionBehavior.SelectAndClearInput);
				builder.AddComponentParameter(18, "CssClass", "dynamic-field-item__selection limited-dropdown-10");
				builder.AddComponentParameter(19, "ItemCssClass", "dynamic-field-item__selection-item");
				builder.AddComponentParameter(20, "SearchIconPlacement", (SearchBoxSearchIconPlacement?)SearchBoxSearchIconPlacement.Start);
				builder.AddComponentParameter(21, "InputSize", (InputSize?)InputSize.Small);
				builder.AddComponentParameter(22, "OnItemSelected", EventCallback.Factory.Create<ElectrodeDto>(this, OnFieldSelected));
				builder.AddAttribute(23, "ItemTemplate", (RenderFragment<ElectrodeDto>)(component => itemBuilder =>
				{
					itemBuilder.OpenElement(24, "div");
					itemBuilder.AddContent(25, component.Name);
					itemBuilder.CloseElement();
				}));
				builder.AddAttribute(26, "InputGroupStartTemplate", (RenderFragment)(startBuilder =>
				{
					// The create button appears only when a RequestedMaterialContext is cascaded
					// from an ancestor, because OnNew hands the creation off to that context.
					if (this.RequestedMaterialContext != null)
					{
						startBuilder.OpenComponent<ElButton>(27);
						startBuilder.AddComponentParameter(28, "Size", ButtonSize.Small);
						startBuilder.AddComponentParameter(29, "Icon", FontAwesomeIcon.PlusLarge);
						startBuilder.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNew));
						startBuilder.AddComponentParameter(31, "Color", ThemeColor.Light);
						startBuilder.CloseComponent();
					}
				}));
				builder.CloseComponent();
			}
			else
			{
				builder.OpenElement(32, "div");
				builder.AddAttribute(33, "class", "dynamic-field-item__selected");
				builder.OpenElement(34, "div");
				builder.AddAttribute(35, "class", "dynamic-field-item__field-value");
				builder.AddContent(36, Field.Value.ComponentName);
				builder.CloseElement();
				builder.AddMarkupContent(37, "\n\t\t\t\t");
				builder.OpenComponent<HxButton>(38);
				builder.AddComponentParameter(39, "Icon", FontAwesomeIcon.ArrowUpFromBracket);
				builder.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRemoveComponent));
				builder.CloseComponent();
				builder.CloseElement();
			}

			builder.CloseElement();
			return;
		}

		builder.OpenElement(41, "div");
		builder.AddAttribute(42, "class", "dynamic-field-item__container");
		builder.OpenElement(43, "div");
		builder.AddAttribute(44, "class", "dynamic-field-item__field-name");
		builder.AddAttribute(45, "style", "--definition-color: " + Field.Definition.Style?.Color + ";");
		builder.AddContent(46, Field.Definition.Name);
		builder.AddMarkupContent(47, ":\n\t\t");
		builder.CloseElement();
		builder.AddMarkupContent(48, "\n\t\t");
		builder.OpenElement(49, "div");
		builder.AddAttribute(50, "class", "dynamic-field-item__field-value");
		builder.AddContent(51, Field.Value?.ComponentName ?? "-");
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Asks the cascaded RequestedMaterialContext to start creating a new electrode; the callback
	/// runs when that creation reports a result. On success the new entity id is read from the
	/// result as an EntityCommandResultDto and the electrode is loaded. It is then selected, the
	/// context is cleared and the component rerenders.
	/// </summary>
	private void OnNew()
	{
		this.RequestedMaterialContext.SetMaterial(new CreateOrUpdateElectrodeCommand(), async result =>
		{
			if (!result.HasErrorForCompatibility())
			{
				var electrode = await this.ServerConnection
					.QueryAsync(
						new GetElectrodeQuery()
						{
							ElectrodeId = ((EntityCommandResultDto)result).EntityId,
						})
					.ConfigureAwait(continueOnCapturedContext: false);

				// ConfigureAwait(false) above can resume off the renderer's context, so the field
				// update, context reset and StateHasChanged are marshalled back through
				// InvokeAsync.
				await InvokeAsync(() =>
				{
					OnFieldSelected(electrode.Value);
					this.RequestedMaterialContext.Clear();
					StateHasChanged();
				}).ConfigureAwait(continueOnCapturedContext: false);
			}
		});
	}

	/// <summary>
	/// Runs on every parameter set, including the first; with no value it queries with Guid.Empty,
	/// and when nothing comes back _imageId becomes Guid.Empty.
	/// </summary>
	protected override async Task OnParametersSetAsync()
	{
		var electrode = await this.ServerConnection
			.QueryAsync(
				new GetElectrodeQuery()
				{
					ElectrodeId = this.Field.Value?.ComponentId ?? Guid.Empty,
				})
			.ConfigureAwait(continueOnCapturedContext: false);

		_imageId = electrode.Value?.ComponentImageId ?? Guid.Empty;
	}

    /// <summary>
    /// Provides the electrodes matching the user input to <see cref="HxSearchBox{TItem}"/>.
    /// </summary>
    private async Task<SearchBoxDataProviderResult<ElectrodeDto>> ProvideSearchResultsAsync(SearchBoxDataProviderRequest request)
    {
        // Only the first page of at most 10 matches is fetched; a null Value falls back to an
        // empty array so the search box shows no items.
        var electrodes = await ServerConnection.QueryListAsync<ElectrodeDto>(
                new ListElectrodesQuery()
                {
                    SearchString = request.UserInput,
                    CurrentPage = 0,
                    PageSize = 10,
                })
            .ConfigureAwait(continueOnCapturedContext: false);


        return new SearchBoxDataProviderResult<ElectrodeDto>()
        {
            Data = electrodes.Value?.Items ?? Array.Empty<ElectrodeDto>(),
        };
    }

    /// <summary>
    /// Replaces the field's value in place with a reference built from the electrode's id and name,
    /// so the parent's field object changes too. The image id is updated at once instead of waiting
    /// for the next parameter load.
    /// </summary>
    private void OnFieldSelected(ElectrodeDto dto)
    {
        this.Field.Value = new ComponentReferenceDynamicField(dto.Id, dto.Name);
        this._imageId = dto.ComponentImageId ?? Guid.Empty;
    }

    /// <summary>
    /// Clearing the value makes the next render show the search box again; the image id is reset to
    /// Guid.Empty to match.
    /// </summary>
    private void OnRemoveComponent()
    {
        Field.Value = null;
        _imageId = Guid.Empty;
    }
}
