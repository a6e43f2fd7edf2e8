/*
 * Shows test cells in a paged, searchable grid and handles the open, create, edit, delete and
 * disassemble actions. OnInitialized gives the injected data provider a factory that turns the
 * grid's search and page state into a ListTestCellQuery. Create and edit share one dialog. Delete
 * and disassemble first ask for confirmation, then send commands through the error-handling server
 * connection for the items in _selectedItems. The dialog fields are dereferenced without null
 * checks, so they must be set before any handler runs.
 */
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;
using SollaRix.Server.WebUi.Domains.TestCells.Controls;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Navigations;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.TestCells;

[Route("/testcells")]
public partial class TestCellList : ComponentBase, IDisposable
{
	private const string PageTitle = "Test Cell List";

	private TestCellDto[] _selectedItems = [];
	private CreateOrUpdateTestCellDialog? _createOrUpdateDialog;
	private ElDeleteDialog<TestCellDto>? _deleteDialog;

	[Inject]
	private IDialogService DialogService { get; set; } = null!;

	[Inject]
	private IElNavigationService NavigationService { get; set; } = null!;

	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;

	[Inject]
	private ElGridSubscriptionDataProvider<TestCellDto> DataProvider { get; set; } = null!;

	public static string BuildNavigationPath()
	{
		return "/testcells";
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();

		// With no search state the term is null; with no page state both the index and the size
		// fall back to 0.
		this.DataProvider.QueryFactory = (elGridSearch, elGridPage) => new ListTestCellQuery
		{
			SearchString = elGridSearch?.Term,
			CurrentPage = elGridPage?.Index ?? 0,
			PageSize = elGridPage?.Size ?? 0,
		};
	}

	private async Task OnOpenAsync(Guid testCellId)
	{
		await this.NavigationService.NavigateToTestCellPageAsync(testCellId).ConfigureAwait(false);
	}

	private async Task OnNewAsync()
	{
		// Passing a null id separates creation from OnEditAsync, which passes an existing id to
		// the same dialog.
		await this._createOrUpdateDialog!.ShowAsync(testCellId: null).ConfigureAwait(false);
	}

	private async Task OnEditAsync(Guid id)
	{
		await this._createOrUpdateDialog!.ShowAsync(id).ConfigureAwait(false);
	}

	private async Task OnDeleteAsync()
	{
		// The command is sent only when the confirmation succeeds, and it carries every id in
		// _selectedItems in one request.
		if ((await this._deleteDialog!.ShowAsync().ConfigureAwait(false)).Successful)
		{
			await this.ErrorHandledServerConnection.ExecuteAsync(
				command: new DeleteTestCellCommand
				{
					TestCellIds = this._selectedItems.Select(i => i.Id).ToArray(),
				},
				description: "delete test cell(s)").ConfigureAwait(false);
		}
	}

	private async Task OnDisassembleAsync(Guid[] ids)
	{
		// Each selected cell is listed with its experiment name only while InUse is true;
		// otherwise the name is null.
		var freeDialogResult = (await this.DialogService.ShowDialogAsync<bool>(
			new FreeTestCellToDisassembleDialog.FreeEarlyDialogRequest(this._selectedItems
				.Select(i => new FreeTestCellToDisassembleDialog.CellExperimentPair(
					CellTag: i.CellTag,
					ExperimentName: i.InUse
						? i.Experiment?.ExperimentName
						: null))
			.ToArray())).ConfigureAwait(false))!;

		if (freeDialogResult.Successful)
		{
			// Cells that have an experiment attached are released one at a time before
			// disassembly.
			var testCellsInUse = this._selectedItems.Where(e => e.Experiment is not null);
			foreach (var testCell in testCellsInUse)
			{
				var freeEarlyResult = await this.ErrorHandledServerConnection.ExecuteAsync(
					command: new FreeExperimentCellEarlyCommand
					{
						ExperimentId = (testCell.Experiment ??
							throw new Exception("No experiment id to free the test cell from"))
							.ExperimentId,
						ExperimentCellGroupId = (testCell.Experiment ??
							throw new Exception("No experiment cell group id to free the test cell from"))
							.CellGroupId,
						TestCellIds = [testCell.Id],
					},
					description: "Release test cell from experiment").ConfigureAwait(false);
				// A failed release ends the method, so no disassembly is sent, but cells released
				// earlier in the loop stay released.
				if (!freeEarlyResult)
				{
					return;
				}
			}

			// Disassembly targets the ids argument, not _selectedItems.
			await this.ErrorHandledServerConnection.ExecuteAsync(
				command: new DisassembleTestCellCommand
				{
					TestCellIds = ids,
				},
				description: "disassemble test cell(s)").ConfigureAwait(false);
		}
	}

	public void Dispose()
	{
		this.DataProvider.Dispose();
	}
}
