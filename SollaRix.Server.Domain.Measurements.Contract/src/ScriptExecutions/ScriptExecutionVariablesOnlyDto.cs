/*
 * Holds only a script execution's id and its input and output variables as string-to-string maps,
 * each starting as an empty dictionary.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;

public record ScriptExecutionVariablesOnlyDto : IServerDto
{
    public required Guid Id { get; set; }
    public required Dictionary<string, string> InputVariables { get; init; } = [];
    public required Dictionary<string, string> OutputVariables { get; init; } = [];
}
