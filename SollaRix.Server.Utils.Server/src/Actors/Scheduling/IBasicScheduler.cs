#nullable disable
namespace SollaRix.Server.Utils.Server.Actors.Scheduling
{
    using System;
    using System.Threading.Channels;

    /// <summary>
    /// Generic scheduler for any actor with any message (used for systems with different message types.
    /// </summary>
    public interface IBasicScheduler : IDisposable
    {
        /// <summary>
        /// Schedules a processing for checking the message queue.
        /// </summary>
        /// <param name="scheduled">Scheduled processing.</param>
        void Register(IScheduledProcessing scheduled);

        /// <summary>
        /// Unregisters scheduled processing from the scheduler.
        /// </summary>
        /// <param name="scheduled">Scheduled processing.</param>
        void Unregister(IScheduledProcessing scheduled);
    }

    /// <summary>
    /// Scheduler that works with a specific type of messages.
    /// </summary>
    public interface IScheduledProcessing<T> : IScheduledProcessing
    {
        /// <summary>
        /// Channel reader for a generic message -> probably should be targeted with the type of message that the actor works with.
        /// </summary>
        ChannelReader<T> ChannelReader { get; }

        /// <summary>
        /// Appropriately runs the processing for the message from queue.
        /// </summary>
        /// <param name="message">Message that is provided by the scheduler.</param>
        /// <returns>Task for awaiting.</returns>
        Task ProcessFromQueueAsync(T message);
    }
}
