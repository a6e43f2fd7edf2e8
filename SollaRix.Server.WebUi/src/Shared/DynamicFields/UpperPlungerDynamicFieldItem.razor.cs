/*
 * Code-behind for a field that refers to an upper plunger and shows its image. The user can search
 * plungers, pick one, remove it, or create one through the cascading RequestedMaterialContext.
 * OnParametersSetAsync looks up the field's current plunger to get its image id. Selecting and
 * removing write Field.Value and _imageId directly. Creating hands a create command to the
 * context, and its callback loads the new plunger and selects it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;

namespace SollaRix.Server.WebUi.Shared.DynamicFields;

public partial class UpperPlungerDynamicFieldItem
{
	/// <summary>
	/// Null until parameters are first set; Guid.Empty when no plunger or image is known.
	/// </summary>
	private Guid? _imageId;

	[Parameter]
	public required Domain.Common.Contract.DynamicFields.UpperPlungerDynamicField Field { get; set; }

	[Parameter]
	public bool EditMode { get; set; }

	[Parameter]
	public EventCallback<Domain.Common.Contract.DynamicFields.UpperPlungerDynamicField> FieldChanged { get; set; }

	[CascadingParameter]
	private RequestedMaterialContext? RequestedMaterialContext { get; set; }

	private void OnNew()
	{
		RequestedMaterialContext.SetMaterial(
			new Domain.TestCells.Contract.Requests.CreateOrUpdateUpperPlungerCommand(),
			async result =>
			{
				if (!result.HasErrorForCompatibility())
				{
					// The result is cast to EntityCommandResultDto to read the new plunger's id,
					// so a successful create must return that type.
					var plunger = await ServerConnection
						.QueryAsync<Domain.TestCells.Contract.Dtos.UpperPlungerDto>(
							new Domain.TestCells.Contract.Requests.GetUpperPlungerQuery
							{
								UpperPlungerId = ((EntityCommandResultDto)result).EntityId
							})
						.ConfigureAwait(false);

					// The callback may run off the renderer's context, so selecting, clearing the
					// context and re-rendering go through InvokeAsync.
					await InvokeAsync(() =>
					{
						OnFieldSelected(plunger.Value!);
						RequestedMaterialContext.Clear();
						StateHasChanged();
					}).ConfigureAwait(false);
				}
			});
	}

	protected override async Task OnParametersSetAsync()
	{
		// With no plunger chosen the query asks for Guid.Empty; an empty answer leaves _imageId at
		// Guid.Empty.
		var actionResult = await ServerConnection
				.QueryAsync<Domain.TestCells.Contract.Dtos.UpperPlungerDto>(new Domain.TestCells.Contract.Requests.GetUpperPlungerQuery
				{
					UpperPlungerId = Field.Value?.ComponentId ?? Guid.Empty
				})
				.ConfigureAwait(false);

		_imageId = actionResult.Value?.ComponentImageId ?? Guid.Empty;
	}
	
	private async Task<Havit.Blazor.Components.Web.Bootstrap.SearchBoxDataProviderResult<Domain.TestCells.Contract.Dtos.UpperPlungerDto>> ProvideSearchResultsAsync(Havit.Blazor.Components.Web.Bootstrap.SearchBoxDataProviderRequest request)
	{
		// Only the first ten matches are offered; a failed query yields an empty list.
		var actionResult = await ServerConnection.QueryListAsync(
			new Domain.TestCells.Contract.Requests.ListUpperPlungersQuery
			{
				SearchString = request.UserInput,
				CurrentPage = 0,
				PageSize = 10
			}).ConfigureAwait(false);

		var dataList = actionResult.Value?.Items ?? Array.Empty<Domain.TestCells.Contract.Dtos.UpperPlungerDto>();

		return new Havit.Blazor.Components.Web.Bootstrap.SearchBoxDataProviderResult<Domain.TestCells.Contract.Dtos.UpperPlungerDto>
		{
			Data = dataList
		};
	}

	private void OnFieldSelected(Domain.TestCells.Contract.Dtos.UpperPlungerDto dto)
	{
		Field.Value = new Domain.Common.Contract.DynamicFields.ComponentReferenceDynamicField(dto.Id, dto.Name);
		_imageId = dto.ComponentImageId ?? Guid.Empty;
	}
	private void OnRemoveComponent()
	{
		Field.Value = null;
		_imageId = Guid.Empty;
	}

	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; } = default!;
}
