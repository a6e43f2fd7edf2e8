/*
 * Command pairing Lua text with script execution targets, tagged with the experiment entity name;
 * only Lua stays settable after initialization.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract;

[EntityInformation(Name = ExperimentConstants.ExperimentEntityName)]
public class ExecuteLuaDuringScriptExecutionCommand : BaseCommand
{
    public required ScriptExecutionActionTarget[] ScriptExecutions { get; init; }
    public required string Lua { get; set; }
}
