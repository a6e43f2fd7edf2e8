/*
 * Declares an asynchronous factory that builds a script execution stream subscription from a
 * stream request.
 */
using SollaRix.Server.Domain.Measurements.Contract.Streams;

namespace SollaRix.Server.Domain.Measurements.Streams;

public interface IScriptExecutionStreamSubscriptionFactory {
    Task<ScriptExecutionStreamSubscription> CreateAsync(StreamRequest request);
}
