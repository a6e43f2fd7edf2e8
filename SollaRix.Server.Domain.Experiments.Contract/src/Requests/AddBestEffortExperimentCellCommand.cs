/*
 * Request object tagged with an entity-name attribute that names one experiment, one cell group
 * and an array of test cell ids, plus three flags that default to false when omitted.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public class AddBestEffortExperimentCellCommand : Commands.Contract.BaseCommand
{
    public required Guid ExperimentId { get; init; }
    public required Guid ExperimentCellGroupId { get; init; }
    public required Guid[] TestCellIds { get; init; }
    public bool TryReleaseFromOtherExperiment { get; init; } = false;
    public bool DisassembleNew { get; init; } = false;
    public bool DisassembleExisting { get; init; } = false;
}
