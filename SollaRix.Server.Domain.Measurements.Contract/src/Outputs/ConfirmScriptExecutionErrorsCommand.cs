/*
 * Command carrying script execution Guids whose errors are confirmed; the array is not checked
 * here.
 */
using SollaRix.Server.Commands.Contract;

namespace SollaRix.Server.Domain.Measurements.Contract.Outputs;

public record ConfirmScriptExecutionErrorsCommand(Guid[] ScriptExecutionIds) : ICommand
{
}
