#nullable disable
namespace SollaRix.Server.Utils.Server.Actors
{
    using System.Threading.Channels;

    /// <summary>
    /// Class extensions for the channel that allow for example repeating unsuccessful writes.
    /// </summary>
    public static class ChannelExtensions
    {
        /// <summary>
        /// Attempts to write an item to the channel, retrying once after a delay if the first attempt fails.
        /// </summary>
        /// <remarks>
        /// This method is useful for scenarios where the channel may be temporarily full or unavailable.
        /// Introducing a short delay between attempts can increase the likelihood of a successful write without discarding items.
        /// </remarks>
        /// <typeparam name="T">The type of items stored in the channel.</typeparam>
        /// <param name="channelWriter">The channel writer to which the item will be written.</param>
        /// <param name="item">The item to write to the channel.</param>
        /// <returns>true if the item was successfully written to the channel; otherwise, false if the write failed after two attempts.</returns>
        public static bool TryWriteTwice<T>(this ChannelWriter<T> channelWriter, T item)
        {
            if (channelWriter.TryWrite(item))
            {
                return true;
            }

            // The calling thread is blocked for 2 seconds, not just the task. If space still has
            // not freed by then, the item is not written.
            Thread.Sleep(2000);
            return channelWriter.TryWrite(item);
        }
    }
}
