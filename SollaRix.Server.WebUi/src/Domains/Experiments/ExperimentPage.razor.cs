/*
 * Renders one experiment and its cell groups, reached by experiment id with an optional group id
 * in the route. On each parameter set the page resubscribes to a live experiment query. Every
 * pushed snapshot updates the load state, the experiment and the selected group, which is matched
 * by id. Commands go through the error-handled connection. Create and duplicate dialogs only
 * record the new group's id, and that group is selected once a later snapshot contains it. Scroll
 * targets are queued and performed after rendering.
 */
using System.Threading.Tasks;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.Experiments.Controls.Composition;
using SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;
using SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells;
using SollaRix.Server.WebUi.Domains.Experiments.DomainHelpers;
using SollaRix.Server.WebUi.Domains.ExperimentContexts;
using SollaRix.Server.WebUi.Domains.TestCells.Controls;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.NotFound;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Domains.Experiments;

[Route("/experiment/{ExperimentId:guid}")]
[Route("/experiment/{ExperimentId:guid}/group/{CellGroupId:guid}")]
public partial class ExperimentPage : ComponentBase, IDisposable
{
	/// <summary>
	///   Used to scroll to content, so experiment's content doesn't cover the whole page.
	/// </summary>
	private readonly ScrollToContentHelper _scrollToContentHelper = new();


	/// <summary>
	/// Set to IsLoading on every subscribe, Loaded when a result arrives, and NotFound when that
	/// result carries no experiment.
	/// </summary>
	private PageLoadState _pageLoadState;

	/// <summary>
	/// Latest pushed snapshot; null before the first result, when the experiment is missing, and
	/// after disposal.
	/// </summary>
	private ExperimentDto? _experiment;

	/// <summary>
	/// Replaced by the matching group of each new snapshot so it never points at a stale DTO; null
	/// when no group matches.
	/// </summary>
	private ExperimentCellGroupDto? _selectedCellGroup;

	/// <summary>
	/// Only one live query is kept; Subscribe disposes the previous one before replacing it.
	/// </summary>
	private IDisposable? _subscription;
	/// <summary>
	/// The dialog fields stay null until assigned; the methods using them assert non-null with the
	/// ! operator.
	/// </summary>
	private ElDeleteDialog<ExperimentDto>? _deleteExperimentDialog;
	private ElDeleteDialog<ExperimentCellGroupDto>? _deleteCellGroupDialog;
	private DuplicateExperimentDialog? _duplicateDialog;
	private CreateOrUpdateExperimentDialog? _createOrUpdateExperimentDialog;
	private CreateOrUpdateCellGroupDialog? _createOrUpdateCellGroupDialog;
	private DuplicateCellGroupDialog _duplicateCellGroupDialog = null!;

	/// <summary>
	///   The cell group, that was created or duplicated, but not loaded yet. It gets selected as soon as it appears in the experiment.
	/// </summary>
	private Guid? _requestedCellGroupId;

	/// <summary>
	/// Bound from the route; a change of experiment restarts loading.
	/// </summary>
	[Parameter]
	public Guid ExperimentId { get; set; }

	/// <summary>
	/// Optional route segment; stays null on the experiment-only route.
	/// </summary>
	[Parameter]
	public Guid? CellGroupId { get; set; }

	private bool IsOpen => _experiment?.State == ExperimentStateDto.Open;
	/// <summary>
	/// Shows the raw id until the experiment has loaded.
	/// </summary>
	private string PageTitle => _experiment?.Name ?? ExperimentId.ToString();

	/// <summary>
	/// For ids E and G this gives "/experiment/E/group/G"; with no group it gives "/experiment/E".
	/// </summary>
	public static string BuildNavigationPath(Guid? experimentId, Guid? cellGroupId = null)
	{
		return cellGroupId is not null ? $"/experiment/{experimentId}/group/{cellGroupId}" : $"/experiment/{experimentId}";
	}

	public override async Task SetParametersAsync(ParameterView parameters)
	{
		// Old values are captured before the base call overwrites the properties, so the changes
		// can be detected.
		var oldExperimentId = ExperimentId;
		var oldCellGroupId = CellGroupId;

		await base.SetParametersAsync(parameters).ConfigureAwait(false);

		// A new experiment means the current snapshot belongs to another experiment, so selecting
		// from it is skipped.
		if (ExperimentId != oldExperimentId)
		{
			return; // OnParametersSet will handle it
		}

		if (CellGroupId != oldCellGroupId)
		{
			// Clearing the group id leaves the current selection as it is.
			if (CellGroupId.HasValue)
			{
				_scrollToContentHelper.RequestScrollTo($"group-{CellGroupId}");

				// If no snapshot has arrived yet this yields null, and the subscription handler
				// resolves the route group later.
				_selectedCellGroup = _experiment?.Groups.FirstOrDefault(g => g.Id == CellGroupId.Value);
			}
		}
	}

	protected override void OnParametersSet()
	{
		// Runs on every parameter set, so even a group-only change restarts the subscription and
		// resets the load state.
		Subscribe(ExperimentId);
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		// Runs after rendering so the target group element can exist in the page when scrolled to.
		await _scrollToContentHelper.ScrollIfNeededAsync(JsRuntime).ConfigureAwait(false);
	}

	private void Subscribe(Guid id)
	{
		_pageLoadState = PageLoadState.IsLoading;

		_subscription?.Dispose();

		_subscription = MappedServerConnection.Subscribe(new GetExperimentQuery { ExperimentId = id })
			.FirstOrThrottle(TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(1000))
			.SubscribeResult(
				e =>
				{
					_pageLoadState = PageLoadState.Loaded;

					if (_experiment == null && e.Item != null)
					{
						// Scrolling is requested only on the first non-null snapshot, so later
						// live updates don't move the page.
						_scrollToContentHelper.RequestScrollTo($"group-{CellGroupId}");
					}

					_experiment = e.Item;

					if (e.Item == null)
					{
						// Overrides the Loaded state set above when the server returns no
						// experiment.
						_pageLoadState = PageLoadState.NotFound;
					}

					// A pending group from create or duplicate stays pending until a snapshot
					// contains it; then selection, route parameter and URL follow it, replacing
					// the history entry.
					if (_requestedCellGroupId != null)
					{
						_selectedCellGroup = _experiment?.Groups.FirstOrDefault(g => g.Id == _requestedCellGroupId);

						if (_selectedCellGroup != null)
						{
							CellGroupId = _requestedCellGroupId;
							NavigationManager.NavigateTo(BuildNavigationPath(ExperimentId, CellGroupId), false, true);
							_requestedCellGroupId = null;
						}
					}

					// Prefers the id of the currently selected group; if that group is gone it
					// falls back to the route group, else null. Example: the selected group is
					// deleted while the route still names it, so both lookups fail and nothing is
					// selected.
					_selectedCellGroup = _experiment?.Groups.FirstOrDefault(g => g.Id == _selectedCellGroup?.Id) ?? _experiment?.Groups.FirstOrDefault(i => i.Id == CellGroupId);

					StateHasChanged();
				},
				"experiment subscription");
	}

	/// <summary>
	/// Dropping the subscription stops further snapshots from updating this disposed component.
	/// </summary>
	public void Dispose()
	{
		_subscription?.Dispose();
		_subscription = null;
		_experiment = null;
	}

	private async Task StartExperimentAsync()
	{
		// Starts the whole experiment; empty collections are passed for the other two arguments.
		await ServerConnection.ExecuteAsync(new StartExperimentCommand { Experiments = new[] { new ExperimentToStart(ExperimentId, [], []) } }, "start experiment").ConfigureAwait(false);
	}

	private async Task StopExperimentAsync()
	{
		await ServerConnection.ExecuteAsync(new StopExperiment2Command { ExperimentIds = new[] { ExperimentId } }, "stop experiment").ConfigureAwait(false);
	}

	private async Task StartCellGroupAsync()
	{
		// Requires a selected group; only that group's scripts are started.
		await ServerConnection.ExecuteAsync(new StartExperimentCommand { Experiments = new[] { new ExperimentToStart(ExperimentId, new[] { _selectedCellGroup!.Id }, []) } }, "start scripts in cell group")
			.ConfigureAwait(false);
	}

	private async Task StopCellGroupAsync()
	{
		// Gathers stoppable executions from all cells of the selected group, highest position
		// first; without a selection the list is empty and no command is sent.
		var executionIds = _selectedCellGroup?.Cells
			.SelectMany(cell => cell.Executions)
			.Where(e => e.ScriptExecutionState.IsStoppable())
			.OrderByDescending(e => e.Position)
			.Select(e => e.ScriptExecutionId)
			.ToArray() ?? Array.Empty<Guid>();

		if (executionIds.Any())
		{
			await ServerConnection.ExecuteAsync(new StopExperimentCommand { ScriptExecutionIds = executionIds }, "Stop cell group scripts").ConfigureAwait(false);
		}
	}

	private async Task DeleteCellGroupAsync()
	{
		// Nothing is deleted unless the confirmation dialog reports success.
		var result = await _deleteCellGroupDialog!.ShowAsync().ConfigureAwait(false);

		if (!result.Successful)
		{
			return;
		}


		await ServerConnection.ExecuteAsync(new DeleteExperimentCellGroupCommand { ExperimentId = _experiment!.Id, ExperimentCellGroupId = _selectedCellGroup!.Id }, "delete cell group").ConfigureAwait(false);
	}

	private async Task DeleteExperimentAsync()
	{
		var result = await _deleteExperimentDialog!.ShowAsync().ConfigureAwait(false);

		if (!result.Successful)
		{
			return;
		}

		// Navigation to the list happens only when the delete command succeeded, so a failure
		// keeps the user on the page.
		var successful = await ServerConnection.ExecuteAsync(new DeleteExperimentCommand { ExperimentIds = new[] { _experiment!.Id } }, "deletion of an experiment").ConfigureAwait(false);

		if (!successful)
		{
			return;
		}

		await OpenExperimentListAsync().ConfigureAwait(false);
	}

	private async Task DuplicateExperimentAsync()
	{
		// The id is generated here and handed to the dialog so the page can open the duplicate
		// afterwards.
		var duplicateId = Guid.NewGuid();
		var confirmed = await _duplicateDialog!.ShowAsync(_experiment!.Id, duplicateId).ConfigureAwait(false);

		if (!confirmed)
		{
			return;
		}

		await OnOpenExperimentAsync(duplicateId).ConfigureAwait(false);
	}

	private async Task OnOpenExperimentAsync(Guid experimentId)
	{
		await NavigationService.NavigateToExperimentAsync(experimentId).ConfigureAwait(false);
	}

	private async Task OpenExperimentListAsync()
	{
		await NavigationService.NavigateToExperimentListAsync().ConfigureAwait(false);
	}

	private async Task OpenCompositionAsync(Guid cellGroupId)
	{
		// Throws when no snapshot has been loaded.
		var experiment = _experiment ?? throw new Exception("Experiment not loaded");

		//we need the dialog, which allows us to modify the test cells
		var changeCompositionResult = await DialogService.ShowDialogAsync<ChangeExperimentCellsCommandTestCellDto[]>(
			new CompositionDialog.ChangeCompositionDialogRequest(
				experiment,
				cellGroupId)).ConfigureAwait(false);

		if (changeCompositionResult.Successful)
		{
			//We have to ask for the new cell builds, if the changed compositions will change any cells.
			var decisions = await EditCompositionHelper.CreateDefaultDecisionsAsync(ServerConnection, changeCompositionResult.Value ?? Array.Empty<ChangeExperimentCellsCommandTestCellDto>(), ExperimentId, cellGroupId).ConfigureAwait(false);


			var cells = changeCompositionResult.Value ?? Array.Empty<ChangeExperimentCellsCommandTestCellDto>();

			foreach (var cell in cells)
			{
				// Single requires exactly one decision per changed cell; a missing or repeated
				// test cell id throws.
				cell.CreateNewCellBuildForComposition = decisions.Single(i => i.Cell.TestCellId == cell.TestCellId).CreateNewCellBuildForComposition;
			}

			// Collects the tags of cells that will get new builds, used to warn the user before
			// continuing.
			var goingToChangeCellsByOtherExperimentsOrCellGroups = decisions.Where(i => i.CreateNewCellBuildForComposition).Select(i => i.Cell.CellTag).ToArray();

			if (goingToChangeCellsByOtherExperimentsOrCellGroups.Any())
			{
				var confirmResult = await DialogService.ShowDialogAsync<GenericConfirmDialog.GenericConfirmDialogResult>(
					new GenericConfirmDialog.GenericConfirmDialogRequest
					{
						Title = "New Cell Builds",
						Message =
							"New Cell Builds will be created for the Test Cells: " + goingToChangeCellsByOtherExperimentsOrCellGroups.JoinArrayByComma() +
							" to prevent interference with other Experiments and Cell Groups. Do you want to continue?",
						Action = "Continue"
					}).ConfigureAwait(false);

				// A cancelled or declined confirmation aborts before any command is sent.
				if (!confirmResult.Successful || !confirmResult.Value.Confirmed)
				{
					return;
				}
			}

			var command = new ChangeExperimentCellsCompositionCommand
			{
				ExperimentId = experiment.Id,
				ExperimentCellGroupId = cellGroupId,
				TestCells = cells
			};

			await ServerConnection.ExecuteAsync(command, "Change composition").ConfigureAwait(false);
		}
	}

	private async Task EditExperimentAsync()
	{
		await _createOrUpdateExperimentDialog!.ShowAsync(_experiment!.Id).ConfigureAwait(false);
	}

	private async Task EditCellGroupAsync(Guid id)
	{
		await _createOrUpdateCellGroupDialog!.ShowAsync(id).ConfigureAwait(false);
	}

	private async Task DuplicateCellGroupAsync(Guid id)
	{
		// A null result means the dialog was cancelled, so no selection is queued.
		var groupId = await _duplicateCellGroupDialog.ShowAsync(id).ConfigureAwait(false);

		if (groupId is not null)
		{
			_requestedCellGroupId = groupId;
		}
	}

	private async Task CreateCellGroupAsync()
	{
		// Passing null opens the dialog for a new group; the returned id is selected once it
		// appears in a snapshot.
		var id = await _createOrUpdateCellGroupDialog!.ShowAsync(null).ConfigureAwait(false);

		if (id is not null)
		{
			_requestedCellGroupId = id;
		}
	}

	private Task OnCellGroupTabChangedAsync()
	{
		// Syncs the route parameter and URL with the tab the user picked; with no selection the
		// URL falls back to the experiment-only path.
		CellGroupId = _selectedCellGroup?.Id;

		NavigationManager.NavigateTo(BuildNavigationPath(ExperimentId, CellGroupId), false, true);

		return Task.CompletedTask;
	}

	#region Dependency Injections

	[Inject]
	private NavigationManager NavigationManager { get; set; } = null!;

	[Inject]
	private IDialogService DialogService { get; set; } = null!;

	[Inject]
	private IElNavigationService NavigationService { get; set; } = null!;

	[Inject]
	private IJSRuntime JsRuntime { get; set; } = null!;

	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; } = null!;

	[Inject]
	private IMappedServerConnection MappedServerConnection { get; set; } = null!;

	#endregion
}
