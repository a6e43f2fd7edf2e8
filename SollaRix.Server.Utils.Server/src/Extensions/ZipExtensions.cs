/*
 * Adds files and whole directory trees to an open ZipArchive, naming each entry by its path
 * relative to basePath and recursing into directories.
 */
using System.IO.Compression;

namespace SollaRix.Server.Utils.Server.Extensions;

public static class ZipExtensions
{
    public static void AddEntriesToZip(this ZipArchive zip, string[] relativePaths, string basePath, CompressionLevel compressionLevel = CompressionLevel.Fastest)
    {
        foreach (var relativePath in relativePaths)
        {
            // Every name, including each child found below, must have no leading or trailing
            // spaces, or this throws.
            relativePath.CheckNoSpacesAtStartAndEnd();

            var path = Path.Combine(basePath, relativePath);
            var attr = File.GetAttributes(path);

            if (attr.HasFlag(FileAttributes.Directory))
            {
                // Children are converted back to basePath-relative paths so the recursive call
                // combines and names them the same way.
                var children = Directory.GetFileSystemEntries(path)
                    .Select(item =>
                    {
                        item.CheckNoSpacesAtStartAndEnd();
                        return Path.GetRelativePath(basePath, item);
                    })
                    .ToArray();

                zip.AddEntriesToZip(children, basePath, compressionLevel);
            }
            else
            {
                // FileShare.ReadWrite lets files that other processes hold open for writing still
                // be read; only files create entries, so empty directories add nothing.
                using var fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using var entryStream = zip.CreateEntry(relativePath, compressionLevel).Open();
                fileStream.CopyTo(entryStream);
            }
        }
    }
}
