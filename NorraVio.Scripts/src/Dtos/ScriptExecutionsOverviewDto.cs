/*
 * Holds only the ids of a set of script executions.
 */
using NorraVio.Core.Message;
using NorraVio.Core.Observers;

namespace NorraVio.Scripts.Dtos;

public record struct ScriptExecutionsOverviewDto(ScriptExecutionId[] ScriptExecutionIds) : IDto;
