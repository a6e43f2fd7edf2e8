/*
 * Command carrying the script execution Guids to re-export; empty or null arrays are not rejected
 * here.
 */
using SollaRix.Server.Commands.Contract;

namespace SollaRix.Server.Domain.Measurements.Contract.Outputs;

public record ReexportScriptExecutionsCommand(Guid[] ScriptExecutionIds) : ICommand
{
}
