/*
 * Shows one experiment script and derives two values from the test cells each time its parameters
 * are set: the tags of cells that will still start the script, and whether any execution of the
 * script is live. The derived values are kept in private fields. The edit and duplicate handlers
 * open dialogs keyed by the script's id, and the edit dialog also gets the script target's
 * experiment and cell-group ids and names.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.Scripts;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Scripts;

public partial class ExperimentScriptItem
{
    [Parameter] public string CssClass { get; set; } = string.Empty;
    [Parameter] public required bool IsExperimentOpen { get; set; }
    [Parameter] public required ExperimentScriptDto Script { get; set; }
    [Parameter] public required ExperimentTestCellDto[] TestCells { get; set; }
    [Parameter] public required EventCallback<ExperimentScriptDto> OnDeleteClick { get; set; }

    private string _willBeStartedOnCellTags = string.Empty;
    private bool _isRunning;

    private Guid ExperimentId => Script.ScriptTarget.ExperimentId;
    private Guid ExperimentGroupId => Script.ScriptTarget.ExperimentCellGroupId;
    private string ExperimentName => Script.ScriptTarget.ExperimentInitialName;
    private string CellGroupName => Script.ScriptTarget.ExperimentCellGroupInitialName;

    /// <summary>
    /// Both values are recomputed on every parameter set, so they follow the latest TestCells and
    /// Script.
    /// </summary>
    protected override void OnParametersSet()
    {
    	// Cells freed early are skipped, and a cell is listed only if none of its executions
    	// belongs to this script; for cells A, B and C, where B already ran the script and C was
    	// freed early, only A's tag remains.
    	_willBeStartedOnCellTags = TestCells
    		.Where(item => !item.FreedEarly)
    		.Select(cell => new { TestCell = cell, cell.Executions })
    		.Where(item => item.Executions.All(ex => ex.Script.Id != Script.Id))
    		.Select(item => item.TestCell.CellTag)
    		.JoinByComma();

    	// If this script has no executions in any cell, the result is false.
    	_isRunning = TestCells
                    .SelectMany(cell => cell.Executions)
                    .Where(ex => ex.Script.Id == Script.Id)
                    .Any(script => script.ScriptExecutionState.IsLiveUpdateable());
    }

    /// <summary>
    /// These are declared null! and used unchecked, so they must be assigned before either handler
    /// runs.
    /// </summary>
    private SetScriptTemperatureDialog _setTemperatureDialog = null!;
    private CreateOrUpdateScriptDialog _createOrUpdateDialog = null!;
    private DuplicateScriptDialog _duplicateScriptDialog = null!;

    private async Task OnEditScriptAsync()
    {
	    await _createOrUpdateDialog.ShowAsync(
			    Script.Id,
			    new CreateOrUpdateScriptDialog.CreateOrUpdateExperimentScriptInput(ExperimentId, ExperimentName, ExperimentGroupId, CellGroupName))
	      .ConfigureAwait(false);
    }

    private async Task OnDuplicateScriptAsync()
    {
	    await _duplicateScriptDialog.ShowAsync(Script.Id).ConfigureAwait(false);
    }
}
