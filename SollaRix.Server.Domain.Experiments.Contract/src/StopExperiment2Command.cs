/*
 * Command stopping by experiment ids, whereas StopExperimentCommand takes script execution ids;
 * the array is required and init-only.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract;

[EntityInformation(Name = ExperimentConstants.ExperimentEntityName)]
public class StopExperiment2Command : BaseCommand
{
    public required Guid[] ExperimentIds { get; init; }
}
