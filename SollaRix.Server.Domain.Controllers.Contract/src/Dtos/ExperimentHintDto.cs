/*
 * Links an experiment to its test cell and cell group; initializers must set every property.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record ExperimentHintDto
{
    /// <summary>
    /// Required yet nullable: it must be assigned, but null is allowed.
    /// </summary>
    public required Guid? ScriptExecutionId { get; set; }

    public required Guid ExperimentId { get; set; }

    public required string ExperimentName { get; set; }

    public required Guid TestCellId { get; set; }

    public required Guid CellGroupId { get; set; }

    public required string CellGroupName { get; set; }
}
