using System.Threading;
using System.Threading.Channels;

namespace NorraVio.Core.Extensions;

public static class ChannelExtensions
{
    /// <summary>
    /// Tries to write two times, waiting for 2 seconds in between, before failing.
    /// </summary>
    public static bool TryWriteTwice<T>(this ChannelWriter<T> channelWriter, T item)
    {
        if (channelWriter.TryWrite(item))
        {
            return true;
        }

        // Blocks the calling thread for 2 seconds; false after this means the item was dropped.
        Thread.Sleep(2000);

        return channelWriter.TryWrite(item);
    }
}
