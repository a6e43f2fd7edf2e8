/*
 * Request object naming one experiment, one cell group and a single test cell id; unlike the array
 * form, the cell id and both flags stay settable after construction.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public class AddExperimentCellCommand : Commands.Contract.BaseCommand
{
    public required Guid ExperimentId { get; init; }
    public required Guid ExperimentCellGroupId { get; init; }
    public required Guid TestCellId { get; set; }

    public bool DisassembleNew { get; set; } = false;
    public bool DisassembleExisting { get; set; } = false;
}
