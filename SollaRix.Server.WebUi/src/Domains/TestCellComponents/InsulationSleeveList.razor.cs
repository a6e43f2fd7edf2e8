/*
 * Backs the insulation sleeve list page, which shows sleeves in a grid fed by a subscription data
 * provider. On initialization the provider gets a factory that turns grid search and paging into
 * list queries. Add and edit open the shared create-or-update dialog with a command, and edit
 * first loads the sleeve's image. Delete asks for confirmation before sending one command for all
 * chosen sleeves.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Layout;
using SollaRix.Server.WebUi.Shared.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Domains.TestCellComponents;

[Route("/insulationsleeves")]
public partial class InsulationSleeveList : ComponentBase
{
	private ElDeleteDialog<InsulationSleeveDto>? _deleteDialog;
	private CreateOrUpdateInsulationSleeveDialog?	_createOrUpdateDialog;

	[Inject]
	private IErrorHandledServerConnection						ErrorHandledServerConnection { get; set; }

	[Inject]
	private ElGridSubscriptionDataProvider<InsulationSleeveDto>	DataProvider { get; set; }

	private InsulationSleeveDto[]									_selectedItems = [];

	protected override void OnInitialized()
	{
		base.OnInitialized();

		// A missing search leaves SearchString null, and a missing page sends index 0 and size 0.
		DataProvider.QueryFactory = (elGridSearch, elGridPage) => new ListInsulationSleeveQuery
		{
			SearchString = elGridSearch?.Term,
			CurrentPage  = elGridPage?.Index ?? 0,
			PageSize     = elGridPage?.Size  ?? 0,
		};
	}

	private async Task OnAddAsync()
	{
		await _createOrUpdateDialog!.ShowAsync(new CreateOrUpdateInsulationSleeveCommand()).ConfigureAwait(false);
	}

	private async Task OnEditAsync(InsulationSleeveDto dto)
	{
		// A sleeve without an image id queries Guid.Empty, and a result without a value leaves
		// ImageBase64 null.
		var imageResult = await ErrorHandledServerConnection.QueryAsync(new GetComponentImageQuery { ComponentImageId = dto.ComponentImageId ?? Guid.Empty }).ConfigureAwait(false);

		await _createOrUpdateDialog!.ShowAsync(new CreateOrUpdateInsulationSleeveCommand
		{
			InsulationSleeveId = dto.Id,
			ElectrodeId        = dto.Electrode?.ElectrodeId,
			PartNumber         = dto.PartNumber,
			Name               = dto.Name,
			Description        = dto.Description,
			ImageBase64        = imageResult.Value?.ImageBase64
		}).ConfigureAwait(false);
	}

	private async Task OnDeleteAsync(InsulationSleeveDto[] dtos)
	{
		var result = await _deleteDialog!.ShowAsync(dtos).ConfigureAwait(false);
		// Nothing is deleted unless the dialog reports success; the ids of all passed sleeves go
		// out in a single command.
		if (result.Successful)
		{
			await ErrorHandledServerConnection.ExecuteAsync(new DeleteInsulationSleeveCommand{InsulationSleeveIds = dtos.Select(i => i.Id).ToArray()}, "delete insulation sleeves").ConfigureAwait(false);
		}
	}
}
