/*
 * Serves the /sealingrings page, which lists sealing rings in a paged, searchable grid with add,
 * edit and delete actions. On initialization it gives the injected grid data provider a factory
 * that turns the grid's search term and page into a list query. Add and edit both open the shared
 * create-or-update dialog. Edit first fetches the ring's component image so the dialog can show
 * it. Delete sends a command only after the confirmation dialog succeeds.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Modals;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents;

[Route("/sealingrings")]
public partial class SealingRingList
{
	[Inject] private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = default!;
	[Inject] private ElGridSubscriptionDataProvider<SealingRingDto> DataProvider { get; set; } = default!;

	private ElDeleteDialog<SealingRingDto> _deleteDialog = default!;
	private CreateOrUpdateSealingRingDialog _createOrUpdateDialog = default!;

	private SealingRingDto[] _selectedItems = [];

	private bool IsSingleItemSelected => _selectedItems.Length == 1;
	/// <summary>
	/// Single() throws unless exactly one item is selected, so read this only after
	/// IsSingleItemSelected is true.
	/// </summary>
	private SealingRingDto SelectedItem => _selectedItems.Single();

	#region Lifecycle

	protected override void OnInitialized()
	{
		base.OnInitialized();

		// A missing search gives a null term, and a missing page gives index 0 and size 0.
		DataProvider.QueryFactory = (elGridSearch, elGridPage) => new ListSealingRingsQuery
		{
			SearchString = elGridSearch?.Term,
			CurrentPage = elGridPage?.Index ?? 0,
			PageSize = elGridPage?.Size ?? 0
		};
	}

	#endregion

	#region Event Handlers

	private async Task OnAddAsync()
	{
		await _createOrUpdateDialog.ShowAsync(new CreateOrUpdateSealingRingCommand()).ConfigureAwait(false);
	}

	private async Task OnEditAsync(SealingRingDto dto)
	{
		// A ring without an image queries Guid.Empty, and a missing result value leaves
		// ImageBase64 null, so the dialog opens without an image.
		var queryResult = await ErrorHandledServerConnection.QueryAsync(new GetComponentImageQuery
		{
			ComponentImageId = dto.ComponentImageId ?? Guid.Empty
		}).ConfigureAwait(false);

		await _createOrUpdateDialog.ShowAsync(new CreateOrUpdateSealingRingCommand
		{
			SealingRingId = dto.Id,
			PartNumber = dto.PartNumber,
			Name = dto.Name,
			Description = dto.Description,
			ImageBase64 = queryResult.Value?.ImageBase64
		}).ConfigureAwait(false);
	}

	private async Task OnDeleteAsync(SealingRingDto[] dtos)
	{
		var dialogResult = await _deleteDialog.ShowAsync(dtos).ConfigureAwait(false);

		// Declining the dialog sends nothing. Confirming sends every selected ID in one delete
		// command.
		if (dialogResult.Successful)
		{
			await ErrorHandledServerConnection.ExecuteAsync(new DeleteSealingRingCommand
			{
				SealingRingIds = dtos.Select(i => i.Id).ToArray()
			}, "delete sealing rings").ConfigureAwait(false);
		}
	}

	#endregion
}
