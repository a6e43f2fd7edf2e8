/*
 * Maps each stream full mode to the bounded channel full mode of the same name, so a stream's
 * channel applies the chosen policy; any other value throws ArgumentOutOfRangeException.
 */
using System.Threading.Channels;

namespace RenneTra.Server;

public static class StreamFullModeExtensions
{
    public static BoundedChannelFullMode ToBoundedChannelFullMode(this StreamFullMode mode)
    {
        return mode switch
        {
            StreamFullMode.Wait => BoundedChannelFullMode.Wait,
            StreamFullMode.DropOldest => BoundedChannelFullMode.DropOldest,
            StreamFullMode.DropNewest => BoundedChannelFullMode.DropNewest,
            StreamFullMode.DropWrite => BoundedChannelFullMode.DropWrite,
            _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null)
        };
    }
}
