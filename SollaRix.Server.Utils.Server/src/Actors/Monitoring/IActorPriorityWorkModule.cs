#nullable disable
namespace SollaRix.Server.Utils.Server.Actors.Monitoring
{
    /// <summary>
    /// Represents an actor that supports priority-based work processing.
    /// </summary>
    /// <remarks>
    /// Implement this interface to enable an actor to participate in priority-driven work scheduling or processing scenarios.
    /// This is typically used in concurrent or distributed systems where certain actors can handle tasks with varying priority levels.
    /// </remarks>
    public interface IActorPriorityWorkModule
    {
        /// <summary>
        /// Processes a single unit of work for the actor asynchronously.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous processing operation. The task result indicates whether any work was processed.
        /// </returns>
        ValueTask<bool> ProcessOneAsync();
    }
}
