/*
 * Command stopping by script execution ids, whereas StopExperiment2Command takes experiment ids;
 * the array is required and init-only.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract;

[EntityInformation(Name = ExperimentConstants.ExperimentEntityName)]
public class StopExperimentCommand : BaseCommand
{
    public required Guid[] ScriptExecutionIds { get; init; }
}
