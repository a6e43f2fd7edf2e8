/*
 * Lists the data views attached to an experiment's executions and lets the user add, edit and
 * delete them. Each time parameters are set, the list is rebuilt from every group, cell and
 * execution, and the multi-selection is reconciled against it. Adding and editing share one
 * dialog, and deleting sends a single command for all selected views through the server
 * connection.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews.DataSources;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Navigations;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.DataView;

partial class ExperimentDataViewsViewer
{
	[Inject] private IErrorHandledServerConnection ServerConnection { get; set; } = null!;

	private EditDataViewDataSourcesDialog _editDataViewDataSourcesDialog = null!;
	private ElDeleteDialog<ExperimentDataViewDto> _deleteDialog = null!;
	private ICollection<ExperimentDataViewDto> _dataViews = new List<ExperimentDataViewDto>();
	private List<ExperimentDataViewDto> _selectedDataViews = new List<ExperimentDataViewDto>();

	[Parameter] public required ExperimentDto Experiment { get; set; }

	protected override void OnParametersSet()
	{
		// A data view can hang under several executions, so duplicates are dropped by Id before
		// sorting by creation time, then name.
		_dataViews = Experiment.Groups.SelectMany(item => item.Cells)
			.SelectMany(item => item.Executions)
			.SelectMany(item => item.DataViews)
			.DistinctBy(item => item.Id)
			.OrderBy(item => item.CreatedOn)
			.ThenBy(item => item.Name)
			.ToList();
		// Runs after the rebuild so the selection is matched by Id against the new list rather
		// than the old instances.
		_selectedDataViews.ReplaceSelectedByKey(_dataViews, item => item.Id);
	}

	private async Task OnAddDataViewAsync()
	{
		Guid[] scriptExecutionIds = Experiment.Groups.SelectMany(item => item.Cells)
			.SelectMany(item => item.Executions)
			.Select(item => item.ScriptExecutionId)
			.ToArray();
		// A null data view id with the ids of every execution in the experiment opens the dialog
		// for creating a new view.
		EditDataViewDataSourcesDialog.EditDataViewDialogParameters parameters = new(null, scriptExecutionIds);
		await _editDataViewDataSourcesDialog.OpenAsync(parameters)
			.ConfigureAwait(false);
	}

	private async Task OnEditDataViewAsync(ExperimentDataViewDto dataView)
	{
		// Only the id is passed, so the dialog works on the existing view.
		EditDataViewDataSourcesDialog.EditDataViewDialogParameters parameters = new(dataView.Id);
		await _editDataViewDataSourcesDialog.OpenAsync(parameters)
			.ConfigureAwait(false);
	}

	private async Task OnShowDeleteModalAsync()
	{
		await _deleteDialog.ShowAsync()
			.ConfigureAwait(false);
	}

	private async Task OnDeleteClickAsync()
	{
		// Deletes every selected view in one command, not just one row.
		Guid[] dataViewIds = _selectedDataViews.Select(i => i.Id).ToArray();
		DeleteDataViewsCommand command = new() { DataViewIds = dataViewIds };
		await ServerConnection.ExecuteAsync(command, "Delete data analyse")
			.ConfigureAwait(false);
	}

	private bool CanAdd()
	{
		// Adding needs at least one execution to draw data from.
		return Experiment.Groups
			.SelectMany(i => i.Cells)
			.SelectMany(i => i.Executions)
			.Any();
	}

	private bool CanDelete()
	{
		return _selectedDataViews.Any();
	}
}
