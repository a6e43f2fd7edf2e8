/*
 * Renders one electrolyte dynamic field as a Blazor component whose markup is built by hand with
 * RenderTreeBuilder. In edit mode it shows an image, the field name, and either a search box for
 * choosing an electrolyte (when no value is set) or the chosen name with a button that clears it.
 * In read mode it shows the name and the value, or "-" when there is none. The injected server
 * connection supplies search results, looks up the image id on every parameter set, and fetches
 * newly created electrolytes. Selecting, removing and creating all write Field.Value directly and
 * keep _imageId in step.
 */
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

public class ElectrolyteDynamicFieldItem : ComponentBase
{
	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; } = default!;

	[Parameter]
	public required Domain.Common.Contract.DynamicFields.ElectrolyteDynamicField Field { get; set; }

	[Parameter]
	public bool EditMode { get; set; }

	[Parameter]
	public EventCallback<Domain.Common.Contract.DynamicFields.ElectrolyteDynamicField> FieldChanged { get; set; }

	[CascadingParameter]
	private RequestedMaterialContext? RequestedMaterialContext { get; set; }

	/// <summary>
	/// Image id passed to DynamicFieldImage. It is set from the server on each parameter set,
	/// copied from a picked electrolyte, and reset to Guid.Empty on removal.
	/// </summary>
	private Guid? _imageId;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (EditMode)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "dynamic-field-item__container--edit-mode");
			// When Style is null, the interpolation leaves the custom property empty, as in
			// "--definition-color: ".
			builder.AddAttribute(2, "style", $"--definition-color: {Field.Definition.Style?.Color}");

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

			// A null value selects the search box branch. The two branches use distinct sequence
			// numbers, so the renderer's diff treats them as different subtrees.
			if (Field.Value == null)
			{
				builder.OpenComponent<HxSearchBox<ElectrolyteDto>>(12);
				builder.AddComponentParameter(13, "DataProvider", new SearchBoxDataProviderDelegate<ElectrolyteDto>(ProvideSearchResultsAsync));
				builder.AddComponentParameter(14, "Placeholder", $"Select {Field.Definition.Name}");
				// A minimum length of 0 lets the data provider run on empty input, so suggestions
				// can appear before anything is typed.
				builder.AddComponentParameter(15, "MinimumLength", (int?)0);
				builder.AddComponentParameter(16, "ItemSelectionBehavior", (SearchBoxItemSelectionBehavior?)default(SearchBoxItemSelectionBehavior));
				builder.AddComponentParameter(17, "CssClass", "dynamic-field-item__selection limited-dropdown-10");
				builder.AddComponentParameter(18, "ItemCssClass", "dynamic-field-item__selection-item");
				builder.AddComponentParameter(19, "SearchIconPlacement", (SearchBoxSearchIconPlacement?)default(SearchBoxSearchIconPlacement));
				builder.AddComponentParameter(20, "InputSize", (InputSize?)InputSize.Small);
				builder.AddComponentParameter(21, "OnItemSelected", EventCallback.Factory.Create<ElectrolyteDto>(this, OnFieldSelected));
				builder.AddComponentParameter(22, "ItemTemplate", (RenderFragment<ElectrolyteDto>)(component => itemBuilder =>
				{
					itemBuilder.OpenElement(23, "div");
					itemBuilder.AddContent(24, component.Name);
					itemBuilder.CloseElement();
				}));
				builder.AddComponentParameter(25, "InputGroupStartTemplate", (RenderFragment)(startBuilder =>
				{
					// The "new" button appears only when an ancestor cascades a
					// RequestedMaterialContext, because OnNew depends on it.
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
				builder.OpenElement(31, "div");
				builder.AddAttribute(32, "class", "dynamic-field-item__selected");

				builder.OpenElement(33, "div");
				builder.AddAttribute(34, "class", "dynamic-field-item__field-value");
				builder.AddContent(35, Field.Value.ComponentName);
				builder.CloseElement();

				builder.AddMarkupContent(36, "\n\t\t\t\t");

				builder.OpenComponent<HxButton>(37);
				builder.AddComponentParameter(38, "Icon", (IconBase)FontAwesomeIcon.ArrowUpFromBracket);
				builder.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRemoveComponent));
				builder.CloseComponent();

				builder.CloseElement();
			}

			builder.CloseElement();
			return;
		}

		builder.OpenElement(40, "div");
		builder.AddAttribute(41, "class", "dynamic-field-item__container");

		builder.OpenElement(42, "div");
		builder.AddAttribute(43, "class", "dynamic-field-item__field-name");
		builder.AddAttribute(44, "style", $"--definition-color: {Field.Definition.Style?.Color};");
		builder.AddContent(45, Field.Definition.Name);
		builder.AddMarkupContent(46, ":\n\t\t");
		builder.CloseElement();

		builder.AddMarkupContent(47, "\n\t\t");

		builder.OpenElement(48, "div");
		builder.AddAttribute(49, "class", "dynamic-field-item__field-value");
		builder.AddContent(50, Field.Value?.ComponentName ?? "-");
		builder.CloseElement();

		builder.CloseElement();
	}

	private void OnNew()
	{
		// Hands a blank create command to the context together with a callback. On success, the
		// callback casts the result to EntityCommandResultDto to read the new id and fetches that
		// electrolyte. Because ConfigureAwait(false) may resume off the renderer's context, the
		// follow-up is marshalled back through InvokeAsync before selecting the item, clearing the
		// context and re-rendering.
		RequestedMaterialContext?.SetMaterial(new CreateOrUpdateElectrolyteCommand(), async result =>
		{
			if (result.HasErrorForCompatibility() == false)
			{
				var electrolyte = await ServerConnection.QueryAsync<ElectrolyteDto>(new GetElectrolyteQuery { ElectrolyteId = ((EntityCommandResultDto)result).EntityId }).ConfigureAwait(false);

				await InvokeAsync(() =>
				{
					// Assumes the fetch for the just-created id returned a value.
					OnFieldSelected(electrolyte.Value!);

					RequestedMaterialContext.Clear();

					StateHasChanged();
				}).ConfigureAwait(false);
			}
		});
	}

	/// <summary>
	/// Runs each time the parameters are set. With no value, the query is sent with Guid.Empty, and
	/// a missing result falls back to Guid.Empty for the image.
	/// </summary>
	protected override async Task OnParametersSetAsync()
	{
		var context = await ServerConnection.QueryAsync<ElectrolyteDto>(new GetElectrolyteQuery { ElectrolyteId = Field.Value?.ComponentId ?? Guid.Empty }).ConfigureAwait(false);

		_imageId = context.Value?.ComponentImageId ?? Guid.Empty;
	}
	private async Task<SearchBoxDataProviderResult<ElectrolyteDto>> ProvideSearchResultsAsync(SearchBoxDataProviderRequest request)
	{
		// Each search fetches only the first page of at most ten matches for the typed text.
		var result = await ServerConnection.QueryListAsync<ElectrolyteDto>(new ListElectrolytesQuery { SearchString = request.UserInput, CurrentPage = 0, PageSize = 10 }).ConfigureAwait(false);

		// A failed query or a null value yields an empty list, so the dropdown shows nothing
		// instead of throwing.
		var items = result.Value?.Items ?? [];
		return new SearchBoxDataProviderResult<ElectrolyteDto>
		{
			Data = items
		};
	}
	private void OnFieldSelected(ElectrolyteDto dto)
	{
		// Mutates the Field instance the parent passed in, storing the id and name. The next
		// render then switches from the search box to the selected view.
		Field.Value = new(dto.Id, dto.Name);

		_imageId = dto.ComponentImageId ?? Guid.Empty;
	}

	private void OnRemoveComponent()
	{
		// Clearing the value makes the edit view fall back to the search box on the next render.
		Field.Value = null;

		_imageId = Guid.Empty;
	}
}
