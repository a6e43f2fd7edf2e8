namespace SollaRix.Server.Utils.Certificates;

/// <summary>
/// Small collection of useful file extensions
/// </summary>
public static class FileExtensions
{
    /// <summary>
    /// Restrictive overwrite function.
    /// </summary>
    public static void WriteAllBytesToFile(this byte[] data, string filePath, bool overwrite = false)
    {
        // By default an existing file is refused. Save passes overwrite: true.
        if (File.Exists(filePath) && !overwrite)
        {
            throw new IOException($"File '{filePath}' already exists.");
        }
        
        // A bare file name gives an empty directory, and the file is written to the working
        // directory.
        var dirPath = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }

        File.WriteAllBytes(filePath, data);
    }

    /// <summary>
    /// Read all text from a given file, if it does exist. If not, null.
    /// </summary>
    public static string? ReadAllTextIfExists(this string filePath)
    {
        // Existence and read are separate steps, so a file removed in between still throws on
        // read.
        if (!File.Exists(filePath))
        {
            return null;
        }

        return File.ReadAllText(filePath);
    }
}
