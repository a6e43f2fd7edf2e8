/*
 * Immutable message record that carries a script execution id, a test cell id and a reason as an
 * IScriptExecutionDataCollectorMessage.
 */
using System;

using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

public record CancelSuccessorScriptExecutions(
    Guid ScriptExecutionId,
    Guid TestCellId,
    string Reason)
    : IScriptExecutionDataCollectorMessage;
