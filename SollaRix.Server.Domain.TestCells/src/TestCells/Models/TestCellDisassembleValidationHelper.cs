/*
 * Decides whether a batch of test cells may be disassembled, returning a failed validation for the
 * first broken rule or Ok. Rules run in a fixed order: empty list, a cell without a current build,
 * a last build not Assembled, then any current experiment entry.
 */
using System.Collections.Generic;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using System.Linq;

namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

public static class TestCellDisassembleValidationHelper
{
    public static ICommandResult Disassemble(TestCell[] testCells, CellBuild[] lastBuilds, IDictionary<System.Guid, CellGroupReference>? currentExperiments = null)
    {
        if (testCells.Length == 0)
        {
            return CommandResult.ValidationFailed("Test cell list is empty", "DisassembleTestCellCommand", "TestCellIds");
        }

        if (testCells.Any(testCell => testCell.CurrentBuild == null))
        {
            return CommandResult.ValidationFailed("At least one selected test cell has no cell build", "DisassembleTestCellCommand", "*");
        }

        // Build states come from the separate lastBuilds array, not from each cell's CurrentBuild,
        // so an empty array passes.
        if (lastBuilds.Any(lastBuild => !(lastBuild.State == CellBuildStateEnum.Assembled)))
        {
            return CommandResult.ValidationFailed("At least one selected test cell build is not in assembled state", "DisassembleTestCellCommand", "*");
        }

        // Any entry blocks disassembly, while a null or empty dictionary passes.
        if (currentExperiments != null && currentExperiments.Values.Count > 0)
        {
            return CommandResult.ValidationFailed("At least one selected test cell is in use in a cell group", "DisassembleTestCellCommand", "*");
        }

        return CommandResult.Ok();
    }
}
