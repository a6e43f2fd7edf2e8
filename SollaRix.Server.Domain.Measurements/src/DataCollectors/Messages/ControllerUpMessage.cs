/*
 * Message carrying only a controller id, sent as a script execution data collector message.
 */
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages;

public record ControllerUpMessage(Guid ControllerId) : IScriptExecutionDataCollectorMessage;
