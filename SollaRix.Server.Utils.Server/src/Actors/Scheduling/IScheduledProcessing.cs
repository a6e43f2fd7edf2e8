#nullable disable
namespace SollaRix.Server.Utils.Server.Actors.Scheduling
{
    /// <summary>
    /// Processing that is suited for the scheduler.
    /// </summary>
    public interface IScheduledProcessing
    {
        /// <summary>
        /// Processes a message from queue, if it is present.
        /// </summary>
        /// <returns>Whether it did any work or not.</returns>
        ValueTask<bool> SchedulerCheckAsync();
    }
}
