/*
 * Holds a named group of test cells and their scripts, and picks which scripts could still run. An
 * active cell without a channel, or a temperature-gated script not yet run on a cell without
 * temperature control, makes the whole result empty. Otherwise each script that some active cell
 * has not run is yielded once.
 */
using System.Runtime.CompilerServices;

using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.Experiments.Contract.Dtos;

public record ExperimentCellGroupDto
{
	public string Name { get; set; }
	public string Description { get; set; }
	public ExperimentTestCellDto[] Cells { get; set; }
	public ExperimentScriptDto[] Scripts { get; set; }

	[Key]
	public Guid Id { get; set; }

	public required ExperimentActionsDto Actions { get; set; }

	public ExperimentCellGroupDto()
	{
		Name = string.Empty;
		Description = string.Empty;
		Cells = [];
		Scripts = [];
	}

	public IEnumerable<ExperimentScriptDto> GetPotentialRunnableScripts(IReadOnlyCollection<ExperimentTestCellDto> cells)
	{
		var hasNoChambersOrHeadspaceObserver = true;

		foreach (var script in Scripts)
		{
			// Cells marked FreedEarly are skipped in both passes.
			foreach (var cell in cells.Where(i => !i.FreedEarly))
			{
				if (cell.Channel is null)
					hasNoChambersOrHeadspaceObserver = false;

				var chamberClimateObserver = cell.Channel?.TemperatureController is not null;

				if (cell.Executions.All(e => e.Script.Id != script.Id)
					&& script.ScriptTarget.StartTemperature is not null
					&& !chamberClimateObserver)
				{
					// a script that must wait until the startTemperature
					// gets satisfied can only run, if a chamber control exists
					hasNoChambersOrHeadspaceObserver = false;
				}
			}
		}

		// Example: one cell with no Channel clears the flag, so even a script that was never run
		// is not returned.
		if (!hasNoChambersOrHeadspaceObserver)
			yield break;

		foreach (var script in Scripts)
		{
			foreach (var cell in cells.Where(i => !i.FreedEarly))
			{
				if (cell.Executions.All(e => e.Script.Id != script.Id))
				{
					yield return script;
					break;
				}
			}
		}
	}
}
