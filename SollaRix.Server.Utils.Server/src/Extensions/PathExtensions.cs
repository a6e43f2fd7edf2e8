/*
 * String and file-system helpers for checking relative paths, normalising separators, resolving
 * against the running application's directory, and choosing names that do not collide on disk.
 * IsDirectory and FindAvailableFileName read the current disk state.
 */
using System.Reflection;

namespace SollaRix.Server.Utils.Server.Extensions;

public static class PathExtensions
{
    public static void CheckNoSpacesAtStartAndEnd(this string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        if (path.StartsWith(" ") || path.EndsWith(" "))
        {
            throw new InvalidOperationException("Path '" + path + "' cannot have spaces at the start or end.");
        }
    }

    public static string ToLinuxPath(this string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return path;
        }

        // Rooted paths throw; a relative path only has backslashes turned into '/', e.g.
        // "dir\\file.txt" gives "dir/file.txt".
        if (Path.IsPathRooted(path))
        {
            throw new InvalidOperationException("Absolute paths are not allowed.");
        }

        return path.Replace('\\', '/');
    }

    public static string ConvertRelativePathToAbsolutePathForLocalFile(this string relativePath)
    {
        if (string.IsNullOrWhiteSpace(relativePath))
        {
            throw new ArgumentNullException(nameof(relativePath));
        }

        // The base is the entry assembly's folder, not the current working directory.
        return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location)!, relativePath);
    }

    public static string GetUniqueTemporaryDirectory()
    {
        // A random name under the temp folder gives a fresh directory, created before it is
        // returned.
        var directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // Ensure the directory is created
        Directory.CreateDirectory(directory);
        return directory;
    }

    public static bool IsDirectory(this string path)
    {
        // Throws when the path does not exist.
        return File.GetAttributes(path).HasFlag(FileAttributes.Directory);
    }

    /// <summary>
    /// Tries "name (2).ext", then "(3)" and so on, since i starts at 1 and is incremented before
    /// first use; parts are joined with '/'.
    /// </summary>
    public static string FindAvailableFileName(string searchPath, string desiredName)
    {
        var available = false;
        var i = 1;
        var ext = Path.GetExtension(desiredName);
        var name = Path.GetFileNameWithoutExtension(desiredName);
        var name1 = searchPath + "/" + desiredName;
        while (!available)
        {
            if (File.Exists(name1))
            {
                i++;
                name1 = $"{searchPath}/{name} ({i}){ext}";
            }
            else
            {
                available = true;
            }
        }

        return name1;
    }
}
