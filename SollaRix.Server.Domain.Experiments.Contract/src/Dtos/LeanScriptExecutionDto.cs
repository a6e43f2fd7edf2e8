/*
 * Positional value record pairing a script execution's id with its progress and state.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Dtos;

public record LeanScriptExecutionDto(Guid ScriptExecutionId,
    double Progress, ScriptExecutionState State);
