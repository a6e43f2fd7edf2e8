/*
 * Names an experiment, one of its cell groups and the test cell identifiers to act on; all three
 * must be set when constructed.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public class FreeExperimentCellEarlyCommand : BaseCommand
{
    public required Guid ExperimentId { get; init; }
    public required Guid ExperimentCellGroupId { get; init; }
    /// <summary>
    /// Unlike the two identifiers above, this array can be replaced after construction.
    /// </summary>
    public required Guid[] TestCellIds { get; set; }
}
