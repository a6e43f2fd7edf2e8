/*
 * Reads a stream into a byte array.
 */
using System.IO;
using System.Threading.Tasks;

namespace SollaRix.Server.Utils.Common.Extensions
{
    public static class StreamExtensions
    {
        public static async Task<byte[]> ToByteArrayAsync(this Stream stream)
        {
            // A MemoryStream is returned whole regardless of Position; other streams are copied
            // from their current position.
            if (stream is MemoryStream ms)
            {
                return ms.ToArray();
            }

            using var l_ms = new MemoryStream();
            await stream.CopyToAsync(l_ms).ConfigureAwait(false);

            return l_ms.ToArray();
        }
    }
}
