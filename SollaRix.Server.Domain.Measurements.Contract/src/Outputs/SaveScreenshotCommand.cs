/*
 * Command pairing one script execution Guid with a screenshot name and its Base64 text, not
 * decoded here.
 */
using SollaRix.Server.Commands.Contract;

namespace SollaRix.Server.Domain.Measurements.Contract.Outputs;

public record SaveScreenshotCommand(Guid ScriptExecutionId, string Name, string Base64) : ICommand
{
}
