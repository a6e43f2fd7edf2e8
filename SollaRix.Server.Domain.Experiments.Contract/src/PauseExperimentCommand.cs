/*
 * Command naming script execution targets to pause; the array is required and init-only, and the
 * command is tagged as an experiment command.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract;

[EntityInformation(Name = ExperimentConstants.ExperimentEntityName)]
public class PauseExperimentCommand : BaseCommand
{
    public required ScriptExecutionActionTarget[] ScriptExecutions { get; init; }
}
