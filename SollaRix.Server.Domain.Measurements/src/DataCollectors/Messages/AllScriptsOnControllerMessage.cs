/*
 * Message with a controller id and an array of ScriptExecutionId values, sent as a script
 * execution data collector message.
 */
using NorraVio.Device.Messages.Scripts.Commands;

namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages;

public record AllScriptsOnControllerMessage(Guid ControllerId, ScriptExecutionId[] ScriptExecutionIds)
        : IScriptExecutionDataCollectorMessage;
