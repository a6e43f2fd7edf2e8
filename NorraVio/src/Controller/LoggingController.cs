/*
 * Serves diagnostic endpoints for logs. One endpoint packs the newest system and application log
 * files into a temporary zip and streams it back. The others read or change the running log level,
 * or expose in-memory log scopes and their entries. The level and in-memory endpoints delegate to
 * Program and InMemoryLogManager, and the zip endpoint uses GetSerials and GetNewestFiles to
 * choose files. Every action turns any exception into a 400 response carrying its message.
 */
using NorraVio.Core.Message;
using NorraVio.Server.Messages;
using NorraVio.Tools.Logs;
using Microsoft.AspNetCore.Mvc;
using Serilog.Events;
using LogLevel = NorraVio.Server.Messages.LogLevel;
using System.Text.RegularExpressions;

namespace NorraVio.Controller;

[ApiController]
[Route("api/[controller]")]
public class LoggingController : ControllerBase
{
    [HttpGet]
    [Route("lastlogs")]
    public async Task<IActionResult> GetLastLogAsync(int fileCount, CancellationToken token)
    {
        try
        {
            DirectoryInfo directoryInfo = new DirectoryInfo("/var/log/norravio");
            var dpkgLogs = new DirectoryInfo("/var/log");
            // dpkg.log is always listed; if it does not exist, the existence check skips it when
            // zipping.
            List<FileInfo> logFiles = new List<FileInfo>
            {
                new FileInfo("/var/log/dpkg.log")
            };
            // fileCount applies to each pattern separately, so each group adds at most fileCount
            // files, and zero or less adds none.
            logFiles.AddRange(GetNewestFiles(dpkgLogs.GetFiles("kern.log*"), fileCount));
            logFiles.AddRange(GetNewestFiles(dpkgLogs.GetFiles("syslog*"), fileCount));
            logFiles.AddRange(GetNewestFiles(directoryInfo.GetFiles("log-*"), fileCount));
            logFiles.AddRange(GetNewestFiles(directoryInfo.GetFiles("norravio-*"), fileCount));
            var channelLogs = directoryInfo.GetFiles("channel-*.log");
            var serials = GetSerials(channelLogs);
            // Channel logs are limited per serial, so each channel keeps its own newest fileCount
            // files rather than all channels sharing one limit.
            foreach (var serial in serials)
            {
                logFiles.AddRange(GetNewestFiles(directoryInfo.GetFiles("channel-*" + serial + ".log"), fileCount));
            }
            // gather info
            string zipFile = Path.Join(Path.GetTempPath(), Path.GetRandomFileName());
            await using (var fs = new FileStream(zipFile, FileMode.Create))
            {
                // The archive is disposed before the file is reopened below, and disposal is when
                // its central directory is written; reading earlier would give an incomplete zip.
                using (var zipArchive = new System.IO.Compression.ZipArchive(fs, System.IO.Compression.ZipArchiveMode.Create))
                {
                    foreach (FileInfo fi in logFiles)
                    {
                        if (System.IO.File.Exists(fi.FullName))
                        {
                            var zipArchiveEntry = zipArchive.CreateEntry(fi.Name);
                            zipArchiveEntry.LastWriteTime = fi.LastWriteTime;
                            // FileShare.ReadWrite lets logs that other processes are still writing
                            // be copied.
                            await using var inputFs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                            await using var zipEntryStream = zipArchiveEntry.Open();
                            await inputFs.CopyToAsync(zipEntryStream, token).ConfigureAwait(false);
                        }
                    }
                }
            }
            // DeleteOnClose removes the random temporary file once the response stream is closed.
            FileStream zipFileStream = new FileStream(zipFile, FileMode.Open, FileAccess.Read, FileShare.None, 4096, FileOptions.DeleteOnClose);
            return File(zipFileStream, "application/octet-stream", $"pat-tester-logfiles-{DateTime.Now:yyyy-MM-dd}.zip");
        }
        catch (Exception e)
        {
            return BadRequest("getting last logs failed: " + e.Message);
        }
    }

    [HttpGet]
    [Route("getloglevel")]
    public IActionResult GetLogLevel(CancellationToken token)
    {
        try
        {
            return Ok(Program.GetLogLevel());
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    [HttpPost]
    [Route("setloglevel")]
    public IActionResult SetLogLevel([FromBody]LogLevel level, CancellationToken token)
    {
        try
        {
            // Maps the API's level enum onto Serilog's levels; an unmapped value throws and is
            // answered with 400.
            LogEventLevel logEventLevel = level switch
            {
                LogLevel.Verbose => LogEventLevel.Verbose,
                LogLevel.Debug => LogEventLevel.Debug,
                LogLevel.Information => LogEventLevel.Information,
                LogLevel.Warning => LogEventLevel.Warning,
                LogLevel.Error => LogEventLevel.Error,
                LogLevel.Fatal => LogEventLevel.Fatal,
                _ => throw new ArgumentOutOfRangeException(level.ToString())
            };
            Program.SetLogLevel(logEventLevel);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    private static IEnumerable<string> GetSerials(FileInfo[] channelLogs)
    {
        // The serial is whatever follows the first digit group and dash, up to .log. For example,
        // channel-3-AB12.log gives AB12 and channel-12-X-Y.log gives X-Y. Names that do not match
        // yield an empty value and are skipped, as are repeated serials.
        var regex = new Regex("channel-[0-9]*?-(?<serial>.*)\\.log", RegexOptions.Compiled);
        List<string> serials = new List<string>();
        foreach (var fi in channelLogs)
        {
            var current = regex.Match(fi.Name);
            var serial = current.Groups["serial"].Value;
            if (!serials.Contains(serial) && !String.IsNullOrWhiteSpace(serial))
            {
                serials.Add(serial);
            }
        }
        return serials;
    }
    private static FileInfo[] GetNewestFiles(FileInfo[] fi, int count)
    {
        // Files are sorted oldest to newest by last write time and the last count are kept, so
        // five files with count 2 give the two most recently written.
        return fi.OrderBy<FileInfo, DateTime>((FileInfo item) => item.LastWriteTime).TakeLast<FileInfo>(count).ToArray<FileInfo>();
    }
    [HttpGet]
    [Route("memory/scopes")]
    public IActionResult GetLogLevel(InMemoryLogManager inMemoryLogs, CancellationToken token)
    {
        try
        {
            return Ok(inMemoryLogs.GetTags());
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    [HttpGet]
    [Route("memory/messages/{scope}")]
    public IActionResult GetLogLevel(InMemoryLogManager inMemoryLogs, string scope, CancellationToken token)
    {
        try
        {
            // Each entry of the scope's sink is converted with ToDto before being returned as an
            // array.
            return Ok(inMemoryLogs.GetSink(scope).GetLogs().Select(i => i.ToDto()).ToArray());
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
}
