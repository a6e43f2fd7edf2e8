/*
 * Command carrying the script execution Guids to restart; the array is passed through unvalidated.
 */
using SollaRix.Server.Commands.Contract;

namespace SollaRix.Server.Domain.Measurements.Contract.Outputs;

public record RestartScriptExecutionsCommand(Guid[] ScriptExecutionIds) : ICommand
{
}
