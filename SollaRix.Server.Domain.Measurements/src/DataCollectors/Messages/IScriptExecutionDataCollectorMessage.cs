using SollaRix.Server.Utils.Common.Actors;

namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages;

/// <summary>
/// A message the script data collector routes to the collector of one script execution.
/// </summary>
public interface IScriptExecutionDataCollectorMessage;

/// <summary>
/// A message the script data collector answers with a T (AskAsync).
/// </summary>
public interface IScriptExecutionDataCollectorMessage<T> : IScriptExecutionDataCollectorMessage, IControllerRequestFor<T>;
