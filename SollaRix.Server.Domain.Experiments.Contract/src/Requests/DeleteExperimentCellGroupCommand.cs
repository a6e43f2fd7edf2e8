/*
 * Identifies one cell group within one experiment; both identifiers are required, so every object
 * initializer must set them.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public class DeleteExperimentCellGroupCommand : BaseCommand
{
    public required Guid ExperimentId { get; init; }
    public required Guid ExperimentCellGroupId { get; init; }
}
