/*
 * Declares one asynchronous processing step that reports a boolean result.
 */
namespace SollaRix.Server.Contract.Notifications;

public interface IScheduledProcessor
{
    public Task<bool> ProcessAsync();
}
