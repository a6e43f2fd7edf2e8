/*
 * Request data naming a source cell group, a required new name, an optional description and a
 * test-cell flag.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public class DuplicateExperimentCellGroupCommand : BaseCommand
{
    public required Guid ExperimentId { get; init; }
    /// <summary>
    /// Required like ExperimentId, but unlike it this can still be reassigned after construction.
    /// </summary>
    public required Guid ExperimentCellGroupId { get; set; }
    public required string Name { get; set; }
    public string? Description { get; set; }
    public bool WithTestCells { get; set; }
}
