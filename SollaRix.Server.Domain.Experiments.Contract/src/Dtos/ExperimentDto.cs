/*
 * Represents a full experiment with its cell groups, cells and script executions, and updates
 * itself in place from progress patches. ApplyPatch walks the group, cell and execution ids to
 * find the target execution. It then copies patch values onto that execution through one of two
 * helpers, chosen by whether the execution has finished.
 */
using System.Runtime.CompilerServices;

using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Dtos;

public record ExperimentDto : IServerDto, IPatchable
{
	public Guid Id { get; init; }
	public string Name { get; init; }
	public long? ExperimentNumber { get; init; }
	public string Description { get; init; }
	public ExperimentCellGroupDto[] Groups { get; init; }
	public DateTimeOffset Created { get; init; }
	public ExperimentActionsDto Actions { get; set; }
	public ExperimentStateDto? State { get; set; }
	public string? ExperimentRelativePath { get; set; }

	/// <summary>
	/// Starts with no groups and default actions, so CanStart and CanStop stay false until Actions
	/// is replaced.
	/// </summary>
	public ExperimentDto()
	{
		Groups = [];
		Actions = new ExperimentActionsDto();
	}

	public void ApplyPatch(IPatch patch)
	{
		// Only progress patches are handled; any other patch type leaves the experiment unchanged.
		if (patch is ScriptExecutionProgressPatchDto statePatch)
		{
			// Yields null when the group, cell or execution id is not present.
			var execution = Groups.FirstOrDefault(i => i.Id == statePatch.CellGroupId)
				?.Cells.FirstOrDefault(i => i.TestCellId == statePatch.TestCellId)
				?.Executions.FirstOrDefault(i => i.ScriptExecutionId == statePatch.ScriptExecutionId);
			
			if ((execution?.ScriptExecutionState).IsFinished())
			{
				// A finished execution keeps its temperature request, output variables, progress,
				// step and cycle; only the transfer figures and the description are refreshed.
				ApplyOnlyTransferRelatedStatistics(execution, statePatch);
				return;
			}
			

			if (execution is not null)
			{
				ApplyAllStats(execution, statePatch);
			}
		}
	}

	private void ApplyOnlyTransferRelatedStatistics(
		ExperimentScriptExecutionDto execution, ScriptExecutionProgressPatchDto progressPatch
	)
	{
		// RuntimeState is replaced by a newly converted array, not merged.
		execution.RuntimeState = progressPatch.RuntimeState.Select(i => i.ToExperimentDto()).ToArray();
		execution.ScriptTime = progressPatch.Time;
		execution.LineCount = progressPatch.LineCount;
		execution.AvgLinesPerSeconds = progressPatch.AvgLinePerSeconds;
		execution.ScriptExecutionStateDescription = progressPatch.StateDescription;
	}

	private void ApplyAllStats(
		ExperimentScriptExecutionDto execution, ScriptExecutionProgressPatchDto progressPatch
	)
	{
		execution.RuntimeState = progressPatch.RuntimeState.Select(i => i.ToExperimentDto()).ToArray();
		execution.TemperatureRequest = progressPatch.TemperatureRequest;
		execution.OutputVariables = progressPatch.OutputVariables;
		execution.ScriptExecutionStateDescription = progressPatch.StateDescription;
		execution.Progress = progressPatch.Progress;
		execution.ScriptTime = progressPatch.Time;
		execution.LineCount = progressPatch.LineCount;
		execution.AvgLinesPerSeconds = progressPatch.AvgLinePerSeconds;
		execution.Step = progressPatch.Step;
		execution.Cycle = progressPatch.Cycle;
	}
}
