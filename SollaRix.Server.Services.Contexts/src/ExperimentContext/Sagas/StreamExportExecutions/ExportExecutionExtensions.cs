/*
 * Helpers for export executions that turn the execution's destination into a file, make sure that
 * file's folder exists, and recover a resume position from the tail of an existing tab-separated
 * output file. GetPositionFromFileAsync never throws for read problems. A missing, empty or
 * unreadable file, or a last line without a numeric first column, all yield the supplied start
 * version number as the position.
 */
using Microsoft.Extensions.Logging;

using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Extensions;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamExportExecutions;

public static class ExportExecutionExtensions
{
    /// <summary>
    /// Returns false and leaves fileInfo null when GetDestination yields no Uri; otherwise wraps
    /// the Uri's LocalPath in a FileInfo without creating anything on disk.
    /// </summary>
    public static bool CreateLogFile(this ExportExecution exportExecution, out FileInfo fileInfo)
    {
        fileInfo = null;

        Uri destination = exportExecution.GetDestination();

        if (destination != null)
        {
            fileInfo = new FileInfo(destination.LocalPath);
        }
        else
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Any exception from creating the folder is swallowed and reported as false; a path with no
    /// parent directory yields true without creating anything.
    /// </summary>
    public static bool CreateDirectory(this FileInfo fileInfo)
    {
        try
        {
            fileInfo.Directory?.Create();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
    
    public static async Task<PositionSavePoint> GetPositionFromFileAsync(ILogger logger, string filePath, string positionId, long startMeasurementVersionNumber)
    {
        // Fallback result, kept whenever the file gives no usable last position.
        PositionSavePoint position = new PositionSavePoint { Id = positionId, Position = startMeasurementVersionNumber };

        if (!File.Exists(filePath))
        {
            return position;
        }

        try
        {
            FileInfo fileInfo = new FileInfo(filePath);

            await using (FileStream stream = File.OpenRead(filePath))
            {
                if (fileInfo.Length == 0)
                {
                    return position;
                }

                // Reads at most the final 8192 bytes: a 20000-byte file is read from offset 11808,
                // while a 500-byte file is read whole.
                int numLastBytes = fileInfo.Length > 8192 ? 8192 : Convert.ToInt32(fileInfo.Length);
                byte[] bytes = new byte[numLastBytes];

                stream.Seek(numLastBytes * -1, SeekOrigin.End);
                await stream.ReadAsync(bytes.AsMemory(0, numLastBytes)).ConfigureAwait(false);

                string[] lines = System.Text.Encoding.UTF8.GetString(bytes).Split(Environment.NewLine);

                if (!lines.Any())
                {
                    logger.LogWarning("Can not file Lines in File. File:{File}", filePath);
                    return position;
                }

                // Skips empty pieces, such as the one left after a final newline. The first
                // tab-separated field of the last real line becomes the position, so a line
                // starting with 1234 and a tab gives 1234.
                string lastLine = lines.LastOrDefault(item => item != string.Empty);

                if (lastLine != null)
                {
                    if (long.TryParse(lastLine.Split('\t')[0], out long lastLinePosition))
                    {
                        position = new PositionSavePoint { Id = positionId, Position = lastLinePosition };
                    }
                    else
                    {
                        logger.LogWarning("Invalid Last Position in File. File:{File}", filePath);
                    }
                }
            }
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error getting Position from File. File: {File}", filePath);
        }

        return position;
    }
}
