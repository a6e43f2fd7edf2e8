/*
 * Pairs a test cell id with a build number, and links that cell build to a script execution and
 * its experiment reference.
 */
using SollaRix.Server.Domain.Common.Contract.References.Dtos;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

public record TestCellBuildsForTestCellDto
{
    public required Guid TestCellId { get; set; }
    public required int CellBuildNumber { get; set; }
}

public record TestCellScriptExecutionDto
{
    public required TestCellBuildsForTestCellDto Cell { get; set; }
    /// <summary>
    /// The only property here not marked required, so it may be left out when the record is
    /// constructed.
    /// </summary>
    public Guid ScriptExecutionId { get; set; }
    public required ScriptExecutionExperimentReferenceDto Experiment { get; set; }
}
