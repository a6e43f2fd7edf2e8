/*
 * Accepts an uploaded .deb package and starts a manual update with it. The upload is first checked
 * for platform and file suffix, then rejected if empty. It is written under a random name in a
 * fixed temp directory, and that path is passed to the SSH server updater as a
 * ManualUpdateCommand. The form limits are raised to int.MaxValue so large packages are not cut
 * off by the default multipart limits.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Systems.Contract.Updates;
using SollaRix.Server.Domain.Systems.ServerUpdate;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Controllers;

[ApiController]
[Route("api/[controller]")]
public class UploadFileController : ControllerBase
{
    private readonly ILogger<UploadFileController> _logger;
    private readonly ISSHServerUpdater _sshServerUpdater;

    public UploadFileController(ILogger<UploadFileController> logger, ISSHServerUpdater sshServerUpdater)
    {
        _logger = logger;
        _sshServerUpdater = sshServerUpdater;
    }

    [HttpPost]
    [Route("manualUpdate")]
    [RequestFormLimits(ValueLengthLimit = int.MaxValue, MultipartBodyLengthLimit = int.MaxValue)]
    public async Task<IActionResult> PostFile(IFormFile file, CancellationToken cancellationToken)
    {
        var filename = file.FileName;

        _logger.LogDebug("uploading {File}", filename);
            
        // This check runs outside the try below, so the exceptions it throws are not turned into
        // the 400 responses of this method.
        TestServerDebFile(filename);

        // Don't trust the file name sent by the client. To display
        // the file name, HTML-encode the value.
        var trustedFileNameForDisplay = WebUtility.HtmlEncode(filename);

        // An empty upload is rejected before anything is written to disk.
        if (file.Length == 0)
        {
            _logger.LogError("{FileName} length is 0 (Err: 1)", trustedFileNameForDisplay);
            return BadRequest(Result.CustomFail<ICommandResultDto>($"{trustedFileNameForDisplay} length is 0 (Err: 1)").ToCommandResultDto());
        }

        try
        {
            // The stored name is random, so the client-supplied name never becomes part of the
            // path.
            var trustedFileNameForStorage = Path.GetRandomFileName();

            // The directory is created on first use. If it already exists, it is left as it is.
            if (!Directory.Exists("/tmp/valrolin-uploads"))
            {
                Directory.CreateDirectory("/tmp/valrolin-uploads");
            }
                
            var path = $"/tmp/valrolin-uploads/{trustedFileNameForStorage}";
            var fs = new FileStream(path, FileMode.Create);

            await file.CopyToAsync(fs, cancellationToken).ConfigureAwait(false);
            // The stream is closed before the updater runs, so the file is complete and not held
            // open when it is handed over.
            await fs.DisposeAsync().ConfigureAwait(false);
            _logger.LogDebug("{FileName} saved at {Path}", trustedFileNameForDisplay, path);

            await _sshServerUpdater.HandleAsync(new ManualUpdateCommand(path)).ConfigureAwait(false);

            return Ok();
        }
        catch (IOException e)
        {
            _logger.LogError("{FileName} error on upload (Err: 3): {Message}", trustedFileNameForDisplay, e.Message);
            return BadRequest(Result.Fail<ICommandResultDto>(e, $"{trustedFileNameForDisplay} error on upload (Err: 3)"));
        }
    }
        
    /// <summary>
    /// Rejects the upload when not running on Linux, and rejects any name not ending in ".deb". The
    /// suffix test is case-sensitive, so "pkg.DEB" throws ArgumentException.
    /// </summary>
    private void TestServerDebFile(string file)
    {
        if (!OperatingSystem.IsLinux())
        {
            throw new NotSupportedException("Only Linux is supported.");
        }

        _logger.LogTrace("Testing debian archive {File}", file);
        if (!file.EndsWith(".deb"))
        {
            throw new ArgumentException($"{file} is not a debian package file");
        }
    }
}
