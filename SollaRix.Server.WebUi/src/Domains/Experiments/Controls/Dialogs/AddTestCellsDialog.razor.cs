/*
 * Lets the user pick test cells from a searchable, paged grid and add them to an experiment cell
 * group. OnInitialized tells the injected data provider how to turn grid search and page state
 * into a test cell list query. ConfirmAsync sends one add command for the selected cells with both
 * disassembly flags, and closes the dialog with true only if the call succeeds.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using System.Runtime.CompilerServices;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Dialogs.Hosted;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;

public partial class AddTestCellsDialog : HostedDialogBase<AddTestCellsDialog.AddTestCellsParam, bool>, IDisposable
{
	public record AddTestCellsParam(Guid ExperimentId, Guid ExperimentCellGroupId);

	[Inject]
	private ElGridSubscriptionDataProvider<TestCellDto> DataProvider { get; set; }

	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; }

	public static Task<IElDialogResult<bool>> OpenAsync(HostedDialogService service, AddTestCellsParam param)
	{
		return service.ShowAsync<AddTestCellsDialog, AddTestCellsParam, bool>(param);
	}

	protected override void OnInitialized()
	{
		// A null search gives a null search string; a null page gives page 0 with size 0.
		DataProvider.QueryFactory = (ElGridSearch search, ElGridPage page) => new SollaRix.Server.Domain.TestCells.Contract.Requests.ListTestCellQuery
		{
			SearchString = search?.Term,
			CurrentPage = (page?.Index ?? 0),
			PageSize = (page?.Size ?? 0)
		};
	}

	private async Task ConfirmAsync()
	{
		// Stays true while the command is awaited.
		_saving = true;

		bool result = await ServerConnection.ExecuteAsync(
			new AddBestEffortExperimentCellCommand
			{
				ExperimentId = Param.ExperimentId,
				ExperimentCellGroupId = Param.ExperimentCellGroupId,
				TestCellIds = _selectedItems.Select(c => c.Id).ToArray(),
				DisassembleNew = _disassembleNew,
				DisassembleExisting = _disassembleExisting,
				TryReleaseFromOtherExperiment = true,
			},
			"Add test cells");

		_saving = false;

		// On failure Confirm is not called, so the dialog stays open.
		if (result)
			Confirm(result);
	}

	private TestCellDto[] _selectedItems = [];
	private bool _saving;
	private bool _disassembleNew = false;
	private bool _disassembleExisting = false;

	public void Dispose()
	{
		DataProvider.Dispose();
	}
}
