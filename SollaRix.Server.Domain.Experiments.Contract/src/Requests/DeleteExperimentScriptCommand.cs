/*
 * Names an experiment, one of its cell groups and a set of script identifiers; all three members
 * must be set when the object is built.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public class DeleteExperimentScriptCommand : BaseCommand
{
    public required Guid ExperimentId { get; init; }
    public required Guid ExperimentCellGroupId { get; init; }
    public required Guid[] ExperimentScriptIds { get; init; }
}
