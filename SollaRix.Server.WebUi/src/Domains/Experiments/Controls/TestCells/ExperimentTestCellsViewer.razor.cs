/*
 * Backs a component that shows one experiment cell group's test cells and sends commands to add,
 * remove, release early, start and stop them through the error-handled server connection. On each
 * parameter set, the selection list is brought in line with the TestCells parameter. The command
 * guards read that selection, as do the release, start and stop commands. Adding a cell may first
 * open a dialog that decides which cells get disassembled, and deleting goes through a
 * confirmation dialog.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Toasts;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells;

public partial class ExperimentTestCellsViewer
{
    /// <summary>
    /// Kept in line with TestCells, keyed by TestCellId, on every parameter set, so the guards and
    /// commands work on the latest cell DTOs.
    /// </summary>
    private List<ExperimentTestCellDto> _selectedCells = [];

    /// <summary>
    /// Marked with null! so it can be assigned later; it must be set before OnShowDeleteModalAsync
    /// runs.
    /// </summary>
    private ElDeleteDialog<ExperimentTestCellDto> _deleteDialog = null!;

    /// <summary>
    /// Marked with null! so it can be assigned later; it must be set before OnShowReleaseModalAsync
    /// runs.
    /// </summary>
    private ElDialog<string, bool> _releaseModal = null!;

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;

    [Inject]
    private IToastService MessageBox { get; set; } = null!;

    [Parameter]
    public required ExperimentDto Experiment { get; set; }

    [Parameter]
    public required ExperimentCellGroupDto CellGroup { get; set; }

    [Parameter]
    public required ExperimentTestCellDto[] TestCells { get; set; }

    private bool IsExperimentOpen => Experiment.State == ExperimentStateDto.Open;

    protected override void OnParametersSet()
    {
        _selectedCells.ReplaceSelectedByKey(TestCells, item => item.TestCellId);
    }

    /// <summary>
    /// Delete and release need an open experiment and at least one selected cell; an empty
    /// selection disables them both.
    /// </summary>
    private bool CanDoCommand() => IsExperimentOpen && _selectedCells.Count > 0;

    /// <summary>
    /// A selected cell with even one execution, finished or not, blocks deleting the whole
    /// selection.
    /// </summary>
    private bool CanDelete()
    {
        if (!CanDoCommand())
        {
            return false;
        }

        return
            _selectedCells.All(item => !item.Executions.Any());
    }

    /// <summary>
    /// Every selected cell needs at least one execution, all of them finished, and must not be
    /// freed early yet. For example, one cell with a single unfinished execution disables release
    /// for the whole selection.
    /// </summary>
    private bool CanFreeEarly()
    {
        if (!CanDoCommand())
        {
            return false;
        }

        return
            _selectedCells.All(
                cell => cell.Executions.Any() &&
                        cell.Executions.All(
                            i => i.ScriptExecutionState.IsFinished()) &&
                        !cell.FreedEarly);
    }



    private async Task OnShouldAddTestCellAsync(CompatibleTestCellDto compatibleTestCellDto)
    {
        // A running cell is refused with a 5000 ms info toast, and no command is sent.
        if (compatibleTestCellDto.IsRunning)
        {
            var experimentName = compatibleTestCellDto.Experiment?.ExperimentName ?? "an experiment";
            MessageBox.AddInfo("Info", $"The test tell {compatibleTestCellDto.CellTag} is already in use by {experimentName}.", 5000);
            return;
        }

        // Both flags stay false when the cell is compatible with the group's leading cell, so no
        // dialog is shown in that case.
        bool disassembleNew = false, disassembleExisting = false;
        // Passed on as TryReleaseFromOtherExperiment, so a cell that is in use but not running can
        // still be requested.
        bool isInUse = compatibleTestCellDto.IsInUse;

        var leadingCell = CellGroup.GetLeadingCell();
        if (!compatibleTestCellDto.IsCompatible(leadingCell))
        {
            var result =
                await DialogService.ShowDialogAsync<DisassembleOnAddDialog.DissembleOnAddResult>(new DisassembleOnAddDialog.DisassembleAndAddTestCellParameters(compatibleTestCellDto, CellGroup));
            // Closing or cancelling the dialog abandons the add.
            if (!result.Successful)
            {
                return;
            }

            // DisassembleBoth sets both flags. DisassembleNew sets only this one, and
            // DisassembleReference sets only disassembleExisting.
            disassembleNew = (result.Value == DisassembleOnAddDialog.DissembleOnAddResult.DisassembleNew ||
                              result.Value == DisassembleOnAddDialog.DissembleOnAddResult.DisassembleBoth);
            disassembleExisting =
                result.Value == DisassembleOnAddDialog.DissembleOnAddResult.DisassembleReference ||
                result.Value == DisassembleOnAddDialog.DissembleOnAddResult.DisassembleBoth;
        }

        await AddTestCellAsync(compatibleTestCellDto, disassembleNew, disassembleExisting, isInUse)
            .ConfigureAwait(false);
    }

    private async Task AddTestCellAsync(CompatibleTestCellDto compatibleTestCellDto, bool disassembleNew = false, bool disassembleExisting = false, bool tryReleaseFromOtherExperiment = false)
    {
        // Sends a one-element id list. Any error is handled by the connection wrapper, which uses
        // the label given here.
        await ErrorHandledServerConnection.ExecuteAsync(
                new AddBestEffortExperimentCellCommand
                {
                    ExperimentId = Experiment.Id,
                    ExperimentCellGroupId = CellGroup.Id,
                    TestCellIds = [compatibleTestCellDto.Id],
                    TryReleaseFromOtherExperiment = tryReleaseFromOtherExperiment,
                    DisassembleExisting = disassembleExisting,
                    DisassembleNew = disassembleNew
                },
                "add test cell to experiment cell group")
            .ConfigureAwait(false);
    }

    private async Task OnDeleteTestCellsAsync(ExperimentTestCellDto[] testCells)
    {
        // Removes the cells passed in, by TestCellId, not the current selection.
        await ErrorHandledServerConnection.ExecuteAsync(
                new RemoveExperimentCellCommand
                {
                    ExperimentId = Experiment.Id,
                    ExperimentCellGroupId = CellGroup.Id,
                    TestCellIds = testCells
                        .Select(item => item.TestCellId)
                        .ToArray()
                },
                "delete test cell from experiment cell group")
            .ConfigureAwait(false);
    }

    private async Task OnShowDeleteModalAsync(ExperimentTestCellDto[] testCells)
    {
        // The delete command is sent only when the dialog result is successful.
        var result = await _deleteDialog.ShowAsync(testCells).ConfigureAwait(false);
        if (result.Successful)
        {
            await OnDeleteTestCellsAsync(testCells).ConfigureAwait(false);
        }
    }

    private async Task OnReleaseTestCellFromExperimentAsync()
    {
        // Releases every selected cell in a single command.
        await ErrorHandledServerConnection.ExecuteAsync(
                new FreeExperimentCellEarlyCommand
                {
                    ExperimentId = Experiment.Id,
                    ExperimentCellGroupId = CellGroup.Id,
                    TestCellIds = _selectedCells
                        .Select(item => item.TestCellId)
                        .ToArray()
                },
                "Release test cell from experiment")
            .ConfigureAwait(false);
    }

    private async Task OnShowReleaseModalAsync()
    {
        // The modal's result is not read here.
        await _releaseModal.ShowAsync().ConfigureAwait(false);
    }

    private async Task StartSelectedCellGroupAsync()
    {
        // Builds one ExperimentToStart that is limited to this group and the selected cell ids.
        await ErrorHandledServerConnection.ExecuteAsync(
                new StartExperimentCommand
                {
                    Experiments = [new ExperimentToStart(Experiment.Id, [CellGroup.Id], _selectedCells.Select(i => i.TestCellId).ToArray())]
                },
                "Start test cells")
            .ConfigureAwait(false);
    }

    private async Task StopSelectedCellGroupAsync()
    {
        // Gathers the stoppable executions of all selected cells, highest Position first. For
        // example, positions 1, 3, 2 are sent as 3, 2, 1.
        var scriptExecutionIds = _selectedCells.SelectMany(cell => cell.Executions)
            .Where(e => e.ScriptExecutionState.IsStoppable())
            .OrderByDescending(e => e.Position)
            .Select(e => e.ScriptExecutionId)
            .ToArray();

        // When nothing is stoppable, no command is sent.
        if (scriptExecutionIds.Any())
        {
            await ErrorHandledServerConnection.ExecuteAsync(
                    new StopExperimentCommand
                    {
                        ScriptExecutionIds = scriptExecutionIds
                    },
                    "Stop cell group scripts")
                .ConfigureAwait(false);
        }
    }
}
