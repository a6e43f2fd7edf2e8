using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.WebUi.Backend;

namespace SollaRix.Server.WebUi.Domains.Experiments.DomainHelpers;

/// <summary>
/// Example:
/// 
/// Exp A, Group A, BuildNr 1, Composition { Comp { Value 1 } }
/// 
/// Command of exp A sets Value to "2".
/// 
/// There are 2 possible results, as test cells can be used from a unlimited amount of experiments:
/// 
/// Result is CreateNewCellBuildForComposition is False when Exp A, Group A, BuildNr 1, Composition { Comp { Value 1 } } is used from NO script execution (of all scripts of all experiments)
/// i.e. means it can use the same cell, as this cell is not currently used anywhere.
/// It will just change the value to "2", but keep the same cell build number: Exp A, Group A, BuildNr 1, Composition { Comp { Value 2 } }
/// 
/// Result is CreateNewCellBuildForComposition is True when Exp A, Group A, BuildNr 1, Composition { Comp { Value 1 } } is used from ANY script exection (of all scripts of all experiments)
/// i.e. means it can not use the same cell, as this cell is used somewhere currently.
/// It will create a new cell build (auto-incremented cell build number): Exp A, Group A, BuildNr 2, Composition { Comp { Value 2 } }
/// </summary>
public static class EditCompositionHelper
{
    public static async Task<CellBuildDecision[]> CreateDefaultDecisionsAsync(
        IErrorHandledServerConnection serverConnection,
        ChangeExperimentCellsCommandTestCellDto[] changedTestCells,
        Guid experimentId,
        Guid cellGroupId)
    {
        var loadExperimentResult = await serverConnection.QueryAsync(new Domain.Experiments.Contract.GetExperimentQuery
        {
            ExperimentId = experimentId,
        }).ConfigureAwait(false);
        loadExperimentResult.ThrowOnError("load experiment");
        // Throws when the experiment is missing or has no group with this id, so callers always
        // get one decision per cell of that group.
        var exp = (loadExperimentResult.Value ?? throw new Exception("Experiment not found")).Groups.FirstOrDefault(g => g.Id == cellGroupId) ?? throw new Exception("Cell group not found");
        var cells = exp.Cells;

        // One query covers every cell of the group, using each cell's current build number.
        var loadScriptExecutionsForTestCellsResult = await serverConnection.QueryAsync(new GetScriptExecutionsForTestCellBuildsQuery
        {
            Cells = cells.Select(c => new TestCellBuildsForTestCellDto
            {
                TestCellId = c.TestCellId,
                CellBuildNumber = c.BuildNumber
            }).ToArray()
        }).ConfigureAwait(false);
        var cellExecutions = loadScriptExecutionsForTestCellsResult;
        cellExecutions.ThrowOnError("load script executions for test cell builds"); 

        return cells.Select(cell =>
            CreateCellBuildDecision(
                experimentId,
                cellGroupId,
                cell,
                changedTestCells.Single(i => i.TestCellId == cell.TestCellId),
                cellExecutions.Value!)).ToArray();
    }

    private static CellBuildDecision CreateCellBuildDecision(
        Guid experimentId,
        Guid cellGroupId,
        ExperimentTestCellDto cell,
        ChangeExperimentCellsCommandTestCellDto changedTestCell,
        GetScriptExecutionsForTestCellBuildsResult cellExecutions)
    {
        // Matches on both test cell id and build number, because the query returns executions for
        // all cells of the group at once and other builds of the same cell must not count.
        var executions = cellExecutions.Executions.Where(e => e.Cell.TestCellId == cell.TestCellId && e.Cell.CellBuildNumber == cell.BuildNumber).ToArray();
        // Only executions from another experiment, or from another group in this experiment, count
        // as use; runs from this same experiment and group never force a new build.
        var isUsedBySomeScriptExecution = executions.Any(e => e.Experiment.ExperimentId != experimentId || e.Experiment.ExperimentCellGroupId != cellGroupId);

        // Fields are ordered by definition key before serializing so that the same values in a
        // different order compare as equal; a missing composition becomes an empty string on
        // either side.
        var currentCompositionJson = cell.Composition?.Fields.OrderBy(i => i.Definition.Key).SerializeWithApplicationOptions() ?? string.Empty;
        var newCompositionJson = changedTestCell.Composition?.Fields.OrderBy(i => i.Definition.Key).SerializeObjectWithApplicationOptions() ?? string.Empty;
        var isCompositionSame = currentCompositionJson.Equals(newCompositionJson);

        return new CellBuildDecision
        {
            Cell = cell,
            Executions = executions,
            CreateNewCellBuildForComposition = !isCompositionSame && isUsedBySomeScriptExecution
        };
    }

    public record CellBuildDecision
    {
        public required ExperimentTestCellDto Cell { get; set; }
        public required TestCellScriptExecutionDto[] Executions { get; set; }
        /// <summary>
        /// No when compostion is same (only properties changed, no composition change).
        /// Oterwíse: 
        /// Changes NO when the cell (test cell build) is NOT used in other script executions and makes sense!
        /// Changes YES when the cell (test cell build) IS USED in other script executions, as test cell needs to stay the same.
        /// So when the composition is changed, a new cell build needs to be created, as the old cell build is used in other script executions.
        /// </summary>
        public bool CreateNewCellBuildForComposition { get; set; }
    }
}
