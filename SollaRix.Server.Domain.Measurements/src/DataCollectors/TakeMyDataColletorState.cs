/*
 * Wraps a DataCollectorPublicState in a value-type record so it can be sent as a script execution
 * data collector message.
 */
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.DataCollectors.Messages;

namespace SollaRix.Server.Domain.Measurements.DataCollectors;

public record struct TakeMyDataColletorState(DataCollectorPublicState PublicState) : IScriptExecutionDataCollectorMessage;
