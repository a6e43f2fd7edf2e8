/*
 * Request data naming an experiment, an optional cell group identifier, and the group's name with
 * an optional description.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public class CreateOrUpdateExperimentCellGroupCommand : BaseCommand
{
    public Guid? ExperimentId { get; init; }
    public Guid? ExperimentCellGroupId { get; init; }
    public string CellGroupName { get; set; }
    public string? Description { get; set; }
}
