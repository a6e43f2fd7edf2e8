/*
 * Buffers a stream into a byte array, writes bytes to a file with overwrite protection, and reads
 * a file's text only when the file exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NorraVio.Core.Extensions;

public static class FileExtensions
{
    public static async Task<byte[]> ToByteArrayAsync(this Stream stream)
    {
        // A MemoryStream's ToArray copies its whole content regardless of Position, whereas other
        // streams are copied from their current position to the end.
        if (stream is MemoryStream ms)
            return ms.ToArray();

        using MemoryStream memoryStream = new MemoryStream();
        await stream.CopyToAsync(memoryStream).ConfigureAwait(false);
        return memoryStream.ToArray();
    }

    public static void WriteAllBytesToFile(this byte[] data, string filePath, bool overwrite = false)
    {
        if (File.Exists(filePath) && !overwrite)
        {
            throw new IOException($"File '{filePath}' already exists.");
        }
        string? directory = Path.GetDirectoryName(filePath);
        // A bare file name yields an empty directory, so no directory is created.
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }
        File.WriteAllBytes(filePath, data);
    }

    public static string? ReadAllTextIfExists(this string filePath)
    {
        if(!File.Exists(filePath))
            return null;

        return File.ReadAllText(filePath);
    }
}
