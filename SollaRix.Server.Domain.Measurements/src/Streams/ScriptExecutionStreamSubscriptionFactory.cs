/*
 * Builds a stream subscription for a request, passing it a logger created from the injected
 * factory.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.Domain.Scripts.LuaScripts.Postprocessors;
using SollaRix.Server.Domain.Measurements.Contract.Streams;


namespace SollaRix.Server.Domain.Measurements.Streams;

public class ScriptExecutionStreamSubscriptionFactory : IScriptExecutionStreamSubscriptionFactory
{
    private readonly ILoggerFactory loggerFactory;

    public ScriptExecutionStreamSubscriptionFactory(ILoggerFactory loggerFactory)
    {
        this.loggerFactory = loggerFactory;
    }

    public Task<ScriptExecutionStreamSubscription> CreateAsync(StreamRequest request)
    {
        // Each call creates a fresh, default-constructed options object, so subscriptions never
        // share options state.
        var options = new LuaStreamPostprocessorOptions();
        // Creation is synchronous and is wrapped in a completed task to fit the async interface.
        return Task.FromResult(new ScriptExecutionStreamSubscription(request, options, loggerFactory.CreateLogger<ScriptExecutionStreamSubscription>()));
    }
}
