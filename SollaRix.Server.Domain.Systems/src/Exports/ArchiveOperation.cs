/*
 * Zips one directory below a base path into a random temp file and moves the archive next to the
 * source. It then deletes the source directory and finally awaits an optional callback. If any
 * step fails, the temp archive is removed and the exception propagates.
 */
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Domain.Systems.MaintenanceTasks;
using SollaRix.Server.Utils.Server.Extensions;
using System;
using System.IO.Compression;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Systems.Exports
{
    public class ArchiveOperation : MaintenanceTasks.BackgroundOperation
    {
        private string m_name;
        private string m_relativePathToBeZipped;
        private string m_basePath;

        public ArchiveOperation(
            string name,
            string relativePathToBeZipped,
            string basePath)
        {
            m_name = name;
            m_relativePathToBeZipped = relativePathToBeZipped;
            m_basePath = basePath;
        }

        public override string Name => m_name;

        public Func<Task>? FinishedCallback { get; set; }


        public async override Task<IBackgroundOperationContext> StartAsync(Func<Guid, ValueTask> onChange)
        {
            string? tempArchive = null;
            try
            {
                var tempFileName = System.IO.Path.GetRandomFileName();
                tempArchive = System.IO.Path.Join(System.IO.Path.GetTempPath(), tempFileName);

                // Uses the last path segment, so "runs/exp1" becomes "exp1.zip".
                var zipFileName = System.IO.Path.GetFileName(m_relativePathToBeZipped) + ".zip";

                // Passing true for includeBaseDirectory puts every entry under the directory's own
                // name inside the archive.
                ZipFile.CreateFromDirectory(m_basePath + "/" + m_relativePathToBeZipped, tempArchive, CompressionLevel.Fastest, true);

                // The returned name, not zipFileName, is the move target.
                var archiveFileName = PathExtensions.FindAvailableFileName(m_basePath, zipFileName);
                File.Move(tempArchive, archiveFileName);

                // Runs only after the move succeeds, so a failed zip or move leaves the source
                // directory intact.
                Directory.Delete(m_basePath + "/" + m_relativePathToBeZipped, true);
            }
            catch
            {
                // tempArchive is still null if the failure came before it was assigned, and
                // File.Exists returns false for null.
                if (File.Exists(tempArchive))
                {
                    File.Delete(tempArchive);
                }
                throw;
            }

            // Runs only on success, after the source is deleted; exceptions from the callback
            // propagate to the caller.
            if (FinishedCallback != null)
            {
                await FinishedCallback.Invoke().ConfigureAwait(false);
            }

            return new DummyBackgroundOperationContext();
        }

        /// <summary>
        /// Does nothing, so a started archive cannot be stopped.
        /// </summary>
        public override Task StopAsync()
        {
            return Task.CompletedTask;
        }
    }
}
