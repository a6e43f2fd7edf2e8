/*
 * Lets the user pick script executions from a tree of experiments and turn them into slots on a
 * data view. Experiments come from the ExperimentIds parameter, from search-box picks and from the
 * view's existing slots. Each one is fetched only if it is not already in _experiments, and is
 * then added to the top of the tree. Adding or removing a slot replaces DataView.Slots with a new
 * array, sets or clears the tree item's Slot, and raises DataViewChanged so the parent receives
 * the edited view. After every load, UpdateTree syncs each experiment item with the current slots.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Scripts.Contract;
using SollaRix.Server.Domain.TestCells.Contract;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Utils;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceGridSelection;

namespace SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceTreeSelection;
public partial class DataSourceSelectionTree
{
	private IList<GenericTreeItem> _experimentsForTree = new List<GenericTreeItem>();
	private IList<ExperimentDto> _experiments = new List<ExperimentDto>();
	/// <summary>
	/// Ids chosen through the search box. They are kept so that every reload merges them with
	/// ExperimentIds again, and a parameter change does not drop them.
	/// </summary>
	private IList<Guid> _additionalExperimentIds = new List<Guid>();
	private GenericTreeItem? _selectedTreeItem;

	[Inject] private GenericApi Api { get; set; } = default!;

	[Parameter] public required DataViewDto DataView { get; set; }
	[Parameter] public EventCallback<DataViewDto> DataViewChanged { get; set; }
	[Parameter] public Guid[]? ExperimentIds { get; set; }

	/// <summary>
	/// Runs on every parameter change. Only experiments not yet loaded are queried, but the tree is
	/// always refreshed against the current slots.
	/// </summary>
	protected override async Task OnParametersSetAsync()
	{
		await LoadExperimentsAsync().ConfigureAwait(false);
	}

	private async Task RemoveSlotAsync(GenericTreeItem context, GenericTreeItemExecutionPayload a)
	{
		if (context.Slot is null) return;
		// Assigns a new array instead of editing the existing one.
		DataView.Slots = DataView.Slots.Except(new[] { context.Slot }).ToArray();
		context.Slot = null;

		await SendUpdateAsync().ConfigureAwait(false);
	}

	private async Task AddSlotAsync(GenericTreeItem context, GenericTreeItemExecutionPayload execution)
	{
        // A tree item that already has a slot is skipped, so adding a whole branch never
        // duplicates slots.
        if (context.Slot is not null) return;

        var scriptExecutionDto = await Api.SendQueryAsync(new GetScriptExecutionQuery()
        {
            ScriptExecutionId = execution.Execution.ScriptExecutionId
        })!.ConfigureAwait(false);

        if (scriptExecutionDto is null)
        {
            throw new Exception($"Script execution for {execution.Execution.ScriptExecutionId} not found");
        }

        // The last slot with the same experiment, cell group and script lends its style to the new
        // slot. When there is none, a default style uses the next colour not taken by existing
        // slots.
        var lastSlot = DataView.Slots.LastOrDefault(i =>
        i.ScriptExecution?.Experiment.ExperimentId == scriptExecutionDto.Experiment.ExperimentId
        && i.ScriptExecution.Experiment.ExperimentCellGroupId == scriptExecutionDto.Experiment.ExperimentCellGroupId
        && i.ScriptExecution.Script.ScriptId == scriptExecutionDto.Script.ScriptId);

        context.Slot = new DataViewSlotDto()
        {
            Name = DataSourceSelectionHelpers.GenerateNewNameForSlot(execution, DataView),
            SlotId = Guid.NewGuid(),
            ScriptExecution = scriptExecutionDto.ToReference(),
            Style = lastSlot?.Style ?? ChartSeriesStyleDto.DefaultSlotsStyle(ChartLineColorConstants.GetNextFreeColor(DataView.Slots)),
        };

        // The instance stored on the tree item is the one appended here, which lets
        // RemoveSlotAsync later remove it from Slots.
        DataView.Slots = [.. DataView.Slots, context.Slot];
        await SendUpdateAsync().ConfigureAwait(false);
	}

	/// <summary>
	/// Children are added one after another. Each name and free colour is therefore computed
	/// against slots added earlier in the loop, and DataViewChanged fires once per child.
	/// </summary>
	private async Task AddSlotForAllChildrenAsync(GenericTreeItem[] children)
	{
		foreach (var child in children)
		{
			if (child.Payload is GenericTreeItemExecutionPayload execution)
			{
				await AddSlotAsync(child, execution).ConfigureAwait(false);
			}
		}
	}

	private async Task RemoveSlotFromAllChildrenAsync(GenericTreeItem[] children)
	{
		foreach (var child in children)
		{
			if (child.Payload is GenericTreeItemExecutionPayload execution)
			{
				await RemoveSlotAsync(child, execution).ConfigureAwait(false);
			}
		}
	}

	public async Task SendUpdateAsync()
	{
		await DataViewChanged.InvokeAsync(DataView).ConfigureAwait(false);
	}

	private async Task LoadExperimentsAsync()
	{
		// For example, ExperimentIds {A}, search picks {B} and slots referencing A and C give {A,
		// B, C}. If A is already loaded, only B and C are queried.
		var newExperimentIds = (ExperimentIds ?? [])
			.Concat(_additionalExperimentIds)
			.Concat(DataView.Slots.Select(i => i.ScriptExecution?.Experiment.ExperimentId).Where(i => i.HasValue).Select(i => i!.Value).ToArray())
			.Distinct()
			.ToArray();

		var filtered = newExperimentIds.Where(id => _experiments.All(i => i.Id != id)).ToArray();

		foreach (var experimentId in filtered)
		{
			await LoadExperimentAsync(experimentId).ConfigureAwait(false);
		}

		UpdateTree();
	}

	private async Task LoadExperimentAsync(Guid experimentId)
	{
		var query = new GetExperimentQuery { ExperimentId = experimentId };
		var result = await Api.SendQueryAsync<ExperimentDto>(query).ConfigureAwait(false);
		var experiment = result;

		if (experiment is not null)
		{
			// Re-checked after the await, in case another load added the same experiment
			// meanwhile.
			if (_experiments.Any(i => i.Id == experiment.Id))
			{
				return;
			}

			_experiments.Add(experiment);
			_experimentsForTree.Insert(0, DataSourceTreeHelper.ToTreeItem(experiment));
		}
	}

	private void UpdateTree()
	{
		foreach (var experimentTreeItem in _experimentsForTree)
		{
			DataSourceTreeHelper.UpdateTree(experimentTreeItem, DataView);
		}
	}

	private async Task<SearchBoxDataProviderResult<ExperimentDto>> SearchExperimentsAsync(SearchBoxDataProviderRequest request)
	{
		var result = await Api.SendQueryAsync(new ListExperimentsQuery
		{
			SearchString = request.UserInput,
		}).ConfigureAwait(false);

		// A null query result yields an empty list.
		return new SearchBoxDataProviderResult<ExperimentDto>()
		{
			Data = result?.Items ?? [],
		};
	}

	private async Task OnSearchScriptExecutionSelectedAsync(ExperimentDto arg)
	{
		// Repeated picks are not filtered here; Distinct in LoadExperimentsAsync removes them.
		_additionalExperimentIds.Add(arg.Id);
		await LoadExperimentsAsync().ConfigureAwait(false);
	}
}
