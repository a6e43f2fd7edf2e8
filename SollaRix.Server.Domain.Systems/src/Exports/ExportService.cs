/*
 * Exposes the export folder named by the export settings as a set of query and command handlers:
 * listing, single-file download, zipping for download, deleting and archiving. Every path a caller
 * sends is joined to the export base folder and must name an entry that exists before anything is
 * read, deleted or queued. Zipping is a two-step flow: the zip command checks the paths and queues
 * a background operation, which writes an archive under a random name into the download-zip
 * folder. The zip download query then looks names up in that same folder and removes the archive
 * once its stream is closed. Deleting raises a list change on the command context, while each
 * archive operation notifies through the notification service when it finishes.
 */
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Systems.Contract.Exports;
using SollaRix.Server.Domain.Systems.MaintenanceTasks;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Guids;
using SollaRix.Server.Utils.Server.Extensions;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Systems.Exports
{
    public class ExportService : IExportService
    {
        /// <summary>
        /// Its Path is the base folder that all export paths are resolved against and made relative
        /// to.
        /// </summary>
        private IExportSettings m_exportSettings;
        private IBackgroundJobScheduler m_backgroundJobScheduler;
        private INotificationService m_notificationService;

        /// <summary>
        /// The zips built for download are written to a folder of their own in the temp directory,
        /// so a download can name no other file there.
        /// </summary>
        private static readonly string DownloadZipPath = Path.Join(Path.GetTempPath(), "sollarix-export-zips");

        /// <summary>
        /// Only stores the three collaborators; no folder is touched until a handler runs.
        /// </summary>
        public ExportService(
            IExportSettings exportSettings,
            IBackgroundJobScheduler backgroundJobScheduler,
            INotificationService notificationService)
        {
            m_exportSettings = exportSettings;
            m_backgroundJobScheduler = backgroundJobScheduler;
            m_notificationService = notificationService;
        }

        public Task<ListResult<ExperimentExportDto>> HandleAsync(QueryContext<ListExperimentExportsQuery> context)
        {
            var query = context.Query;
            var relPath = query.Path ?? string.Empty;
            var sFilter = query.Filter;
            // Both sides are made absolute first so the containment check compares like with like,
            // e.g. "../x" against base "/data/exports" becomes "/data/x".
            var basePath = Path.GetFullPath(m_exportSettings.Path);
            var absolute = Path.GetFullPath(Path.Combine(basePath, relPath));

            // A path that escapes the base or does not exist yields an empty page with count 0,
            // not an error.
            if (!IsWithinBasePath(absolute, basePath) || !Directory.Exists(absolute))
            {
                return Task.FromResult(new ListResult<ExperimentExportDto>() { 
                    Items = [],
                    TotalCount = 0,
                });
            }
            else if (!absolute.IsDirectory())
            {
                throw new InvalidOperationException(relPath + " is not a directory");
            }

            // The filter is matched as a substring without regard to case, e.g. "run" becomes the
            // pattern "*run*"; an empty filter lists everything.
            var underlyingFiles = Directory.GetFileSystemEntries(
                absolute,
                sFilter == string.Empty ? "*" : "*" + sFilter + "*",
                new EnumerationOptions() {
                    MatchCasing = MatchCasing.CaseInsensitive,
                });
          
            // Folders are listed with size 0 and type Unknown; files ending in ".zip" are typed
            // Zip and every other file Raw.
            var results = underlyingFiles
                .Select(entry =>
                {
                    if (entry.IsDirectory())
                    {
                        var dir = new DirectoryInfo(entry);
                        // The relative path also seeds the deterministic id, so the same entry
                        // gets the same id on each listing.
                        var path = Path.GetRelativePath(m_exportSettings.Path, dir.FullName);

                        return new ExperimentExportDto(
                            DeterministicGuid.Create(DeterministicGuid.ServerNameSpace, path),
                            dir.Name,
                            path,
                            dir.CreationTime,
                            0,
                            ExportTypeEnum.Unknown);
                    }
                    else
                    {
                        var file = new FileInfo(entry);
                        var type = file.Name.EndsWith(".zip") ? ExportTypeEnum.Zip : ExportTypeEnum.Raw;
                        var path = Path.GetRelativePath(m_exportSettings.Path, file.FullName);

                        return new ExperimentExportDto(
                            DeterministicGuid.Create(DeterministicGuid.ServerNameSpace, path),
                            file.Name,
                            path,
                            file.CreationTime,
                            file.Length,
                            type);
                    }
                })
                .OrderByDescending(item => item.Created)
                .Skip(query.CurrentPage * query.PageSize)
                .Take(query.PageSize)
                .ToArray();

            // The total counts every matching entry before paging, so the client can work out the
            // number of pages.
            var totalCount = underlyingFiles.Length;

            return Task.FromResult(new ListResult<ExperimentExportDto>()
            {
                Items = results,
                TotalCount = totalCount,
            });
        }

        public Task<SingleResult<FileQueryResult>> HandleAsync(QueryContext<DownloadExperimentFile> context)
        {
            var query = context.Query;

            // Throws FileNotFoundException when the path is empty or names nothing under the base
            // folder.
            var ressolvedPath = ResolveAndCheckRelativePath(query.Path, m_exportSettings.Path);

            if (ressolvedPath.IsDirectory())
            {
                throw new FileNotFoundException(ressolvedPath + " is a directory");
            }

            // FileShare.ReadWrite lets an export still being written or read elsewhere be
            // downloaded.
            var stream = new FileStream(ressolvedPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // The name comes from the path as the caller sent it, not from the resolved path.
            var fileName = Path.GetFileName(query.Path);
            return Task.FromResult<SingleResult<FileQueryResult>>(new FileQueryResult(stream, fileName, "application/octet-stream"));
        }

        public Task<SingleResult<FileQueryResult>> HandleAsync(QueryContext<DownloadExperimentZip> context)
        {
            var query = context.Query;

            // Only names inside the download-zip folder can be resolved here, not files in the
            // export folder.
            var tempFilePath = ResolveAndCheckRelativePath(query.ZipFileName, DownloadZipPath);

            if (tempFilePath.IsDirectory())
            {
                throw new FileNotFoundException(tempFilePath + " is a directory");
            }

            // DeleteOnClose removes the temporary archive once the stream is disposed, so each zip
            // can be downloaded only once.
            var stream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
            var fileName = query.DesiredZipName;
            return Task.FromResult<SingleResult<FileQueryResult>>(new FileQueryResult(stream, fileName, "application/octet-stream"));
        }

        public Task<ICommandResult> HandleAsync(CommandContext<ZipExperimentForDownload> context)
        {
            var query = context.Command;

            if (query.Exports == null)
            {
                return Task.FromResult(CommandResult.CustomFail("Exports are null"));
            }

            // Every path is checked before anything is queued, so one bad path fails the whole
            // command at once instead of in the background.
            foreach (var e in query.Exports)
            {
                ResolveAndCheckRelativePath(e.Path, m_exportSettings.Path);
            }

            return Task.FromResult(AcceptedCommandResult.Accept(new OperationCommand<ZipExperimentForDownload>
            {
                Parameter = context.Command,
                Description = "Zipping experiment(s)",
                Work = OperationZipExperimentAsync,
            }));
        }

        /// <summary>
        /// Runs later on the background scheduler; paths are resolved again because entries can
        /// change between queuing and running.
        /// </summary>
        private Task<BackgroundOperationResult> OperationZipExperimentAsync(IBackgroundOperationContext<ZipExperimentForDownload> context)
        {
            string? tempArchive = null;

            try
            {
                var zipItems = context.Parameter.Exports
                    .Select(item => Path.GetRelativePath(m_exportSettings.Path, ResolveAndCheckRelativePath(item.Path, m_exportSettings.Path)))
                    .ToArray();

                // One item gives "<name>.zip"; several items get a time-stamped name. This name is
                // only the one shown to the user, not the name on disk.
                var zipName = zipItems.Length == 1
                    ? Path.GetFileName(zipItems.First()) + ".zip"
                    : $"files_{DateTimeOffset.Now:yy-MM-dd_HH:mm:ss}.zip";

                // A random name on disk keeps concurrent zips from clashing; this name is returned
                // with the result for the later download.
                var tempFileName = Path.GetRandomFileName();
                // CreateDirectory makes the zip folder on first use and returns it if it already
                // exists.
                tempArchive = Path.Join(Directory.CreateDirectory(DownloadZipPath).FullName, tempFileName);

                context.Logger.LogInfo("Creating zip archive...");
                // Update mode creates the archive when the file does not yet exist.
                using (var archive = ZipFile.Open(tempArchive, ZipArchiveMode.Update))
                {
                    archive.AddEntriesToZip(zipItems, m_exportSettings.Path, CompressionLevel.Fastest);

                    // The size is read while the archive is still open, so it may be smaller than
                    // the final file once disposal flushes it.
                    var fileInfo = new FileInfo(tempArchive);
                    var size = fileInfo.Length;

                    context.Logger.LogInfo($"Zip archive created successfully: {zipName} ({size} bytes)");
                    return Task.FromResult<BackgroundOperationResult>(BackgroundOperationResult.Download(zipName, tempFileName, size));
                }
            }
            catch (Exception e)
            {
                // A partly written archive is removed before the error is logged and rethrown, so
                // failed runs leave no file behind.
                if (File.Exists(tempArchive))
                {
                    File.Delete(tempArchive);
                }
                context.Logger.LogError(e, "Failed to create zip archive");
                throw;
            }
        }


        public Task<ICommandResult> HandleAsync(CommandContext<DeleteExperimentExport> context)
        {
            var query = context.Command;

            if (query.Exports == null)
            {
                return Task.FromResult(CommandResult.CustomFail("Exports are null"));
            }

            // Entries are deleted one at a time; an entry that fails to resolve throws mid-loop
            // and leaves the earlier deletions in place.
            foreach (var item in query.Exports)
            {
                var relative = item.Path;

                var abs = ResolveAndCheckRelativePath(relative, m_exportSettings.Path);

                if (abs.IsDirectory())
                {
                    // Recursive, so a folder is removed with all its contents.
                    Directory.Delete(abs, true);
                }
                else
                {
                    File.Delete(abs);
                }
            }

            // The list change is raised only after every entry has been deleted.
            context.Notifications.AddListChange("Exports", nameof(DeleteExperimentExport));

            return Task.FromResult(CommandResult.Ok());
        }

        public Task<ICommandResult> HandleAsync(CommandContext<ArchiveExperiment> context)
        {
            var query = context.Command;

            if (query.Exports == null)
            {
                return Task.FromResult(CommandResult.CustomFail("Exports are null"));
            }

            foreach (var item in query.Exports)
            {
                var relative = item.Path;

                var abs = ResolveAndCheckRelativePath(relative, m_exportSettings.Path);

                // One operation is queued per export, each holding the path relative to the base
                // folder and the base folder itself.
                var archiveOperation = new ArchiveOperation("archiving experiment \"" + item.Name + "\"", Path.GetRelativePath(m_exportSettings.Path, abs), m_exportSettings.Path)
                {
                    FinishedCallback = async () =>
                    {
                        // Runs when each operation finishes, so archiving several exports sends
                        // one list-change notification per export.
                        await m_notificationService.NotifyOnListChangeAsync("Exports", nameof(ArchiveExperiment)).ConfigureAwait(false);
                    },
                };
                m_backgroundJobScheduler.Queue(archiveOperation);
            }
            return Task.FromResult(CommandResult.Ok());
        }



        /// <summary>
        /// Containment is judged on the relative path: "..", anything starting with "../" or
        /// "..\\", or a rooted result (such as another drive) lies outside the base.
        /// </summary>
        private static bool IsWithinBasePath(string fullPath, string fullBasePath)
        {
            var relative = Path.GetRelativePath(fullBasePath, fullPath);
            return relative != ".."
                && !relative.StartsWith(".." + Path.DirectorySeparatorChar)
                && !relative.StartsWith(".." + Path.AltDirectorySeparatorChar)
                && !Path.IsPathRooted(relative);
        }

        private static string ResolveAndCheckRelativePath(string relativePath, string basePath)
        {

            // The path is made absolute against the base, the base text is removed and leading
            // separators are trimmed: "a/b.csv" on base "/data/exports" becomes
            // "/data/exports/a/b.csv", then "a/b.csv".
            var relativePathTrimed = System.IO.Path.GetFullPath(relativePath ?? "", basePath)
                 .Replace(basePath, string.Empty, StringComparison.InvariantCultureIgnoreCase)
                 .TrimStart(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);

            // Joining the trimmed remainder back onto the base gives the final absolute path.
            var ressolvedPath = System.IO.Path.Combine(basePath, relativePathTrimed);

            // An empty or "." path names the base folder itself, which is no entry inside it.
            if (relativePathTrimed.Length != 0 && (File.Exists(ressolvedPath) || Directory.Exists(ressolvedPath)))
            {
                return ressolvedPath;
            }

            // Both an empty remainder and a path that names nothing end here with the same
            // exception.
            throw new FileNotFoundException("file not found: " + ressolvedPath);
        }
    }
}
