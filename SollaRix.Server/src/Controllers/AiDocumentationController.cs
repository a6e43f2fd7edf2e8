/*
 * Serves documentation as markdown over HTTP: a table of contents and an integration API
 * description produced by injected providers, plus single files read from a documentation folder
 * under the web root. The two providers receive a base URL built from the current request.
 * Markdown files have their relative image links rewritten into absolute calls to the file
 * endpoint, resolved against the requested document's folder. Files are served only from inside
 * that folder, and only as markdown or one of four image types.
 */
using System.Collections.Generic;
using System.Linq;
using SollaRix.Server.Domain.Integrations.Integration;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Controllers
{
    [ApiController]
    public class AiDocumentationController : ControllerBase
    {
        private readonly IWebHostEnvironment _env;
        private readonly ILogger<AiDocumentationController> _logger;
        private readonly IDocumentationTocProvider _tocProvider;
        private readonly IIntegrationApiDocumentationProvider _integrationApiProvider;

        public AiDocumentationController(
            IWebHostEnvironment env,
            ILogger<AiDocumentationController> logger,
            IDocumentationTocProvider tocProvider,
            IIntegrationApiDocumentationProvider integrationApiProvider)
        {
            // Every dependency is required, so a null one fails when the controller is constructed
            // rather than on the first request.
            _env = env ?? throw new ArgumentNullException(nameof(env));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _tocProvider = tocProvider ?? throw new ArgumentNullException(nameof(tocProvider));
            _integrationApiProvider = integrationApiProvider ?? throw new ArgumentNullException(nameof(integrationApiProvider));
        }

        [HttpGet("ai-documentation/toc")]
        public IActionResult GetTocAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The base URL lets the provider write absolute links to this host, and its
                // markdown is returned unchanged.
                var toc = _tocProvider.BuildMarkdownToc(BuildBaseUrl());

                return Content(toc, "text/markdown; charset=utf-8");
            }
            catch (OperationCanceledException)
            {
                // A cancellation answers 400 with a text message; any other failure is logged and
                // answers 500.
                return BadRequest("Request canceled");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to build documentation TOC");
                return StatusCode(500, "Failed to build documentation TOC");
            }
        }

        [HttpGet("ai-documentation/integration-api")]
        public IActionResult GetIntegrationApiDocumentation()
        {
            try
            {
                var apiDoc = _integrationApiProvider.BuildMarkdown(BuildBaseUrl());

                return Content(apiDoc, "text/markdown; charset=utf-8");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to build integration API documentation");
                return StatusCode(500, "Failed to build integration API documentation");
            }
        }

        [HttpGet("ai-documentation/file")]
        public async Task<IActionResult> GetDocumentationFileAsync(string path, CancellationToken cancellationToken)
        {
            // Empty or whitespace-only paths are rejected before the file system is touched.
            if (string.IsNullOrWhiteSpace(path))
            {
                return BadRequest("Path is required");
            }

            try
            {
                // Mapování webroot/documentation
                // Without a wwwroot folder in the content root the host leaves WebRootPath unset.
                var webRoot = _env.WebRootPath ?? Path.Combine(_env.ContentRootPath, "wwwroot");
                var docRoot = Path.Combine(webRoot, "documentation");

                // Normalizace: odstraní lomítka na začátku a nahradí backslashe
                var sanitized = path.Replace('/', Path.DirectorySeparatorChar)
                    .Replace('\\', Path.DirectorySeparatorChar)
                    .TrimStart(Path.DirectorySeparatorChar);

                // Leading separators were trimmed because Path.Combine returns a rooted second
                // argument on its own. GetFullPath then collapses "." and "..", so
                // "guides/../intro.md" resolves to intro.md directly under the documentation
                // folder.
                var fullPath = Path.GetFullPath(Path.Combine(docRoot, sanitized));

                // Ochrana proti path traversal - pokud výsledná cesta neleží v docRoot, odmítni
                var docRootFull = Path.GetFullPath(docRoot).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // The root gets exactly one trailing separator, so a sibling folder whose name
                // merely starts with "documentation" fails the prefix test. A path such as
                // "../x.md" resolves above the root and answers 403.
                if (!fullPath.StartsWith(docRootFull, StringComparison.OrdinalIgnoreCase))
                {
                    _logger.LogWarning("Attempt to access path outside documentation root: {Path}", path);
                    // No authentication scheme is registered, so Forbid() could not answer.
                    return StatusCode(403);
                }

                // A missing file is logged with its resolved path and answers 404.
                if (!System.IO.File.Exists(fullPath))
                {
                    _logger.LogWarning("Documentation file not found: {FullPath}", fullPath);
                    return NotFound();
                }

                // The extension picks the response type, and matching ignores case, so ".MD" and
                // ".PNG" are served too.
                var ext = Path.GetExtension(fullPath);

                if (ext.Equals(".md", StringComparison.OrdinalIgnoreCase))
                {
                    // Rewriting uses the path as the client sent it, not the sanitized one, so
                    // image links resolve against the requested document's folder.
                    var content = await System.IO.File.ReadAllTextAsync(fullPath, cancellationToken).ConfigureAwait(false);
                    // rewrite image URLs in markdown so images can be fetched via our image endpoint
                    var rewritten = RewriteImageUrlsInMarkdown(content, path);
                    // Markdown jako text/markdown - klient muže renderovat nebo dále zpracovat
                    return Content(rewritten, "text/markdown; charset=utf-8");
                }

                // podpora obrázků (png, jpg, jpeg, gif, svg)
                switch (ext.ToLowerInvariant())
                {
                    // Image files are read whole into memory and sent with a content type fixed by
                    // the extension.
                    case ".png":
                        var png = await System.IO.File.ReadAllBytesAsync(fullPath, cancellationToken).ConfigureAwait(false);
                        return File(png, "image/png");
                    case ".jpg":
                    case ".jpeg":
                        var jpg = await System.IO.File.ReadAllBytesAsync(fullPath, cancellationToken).ConfigureAwait(false);
                        return File(jpg, "image/jpeg");
                    case ".gif":
                        var gif = await System.IO.File.ReadAllBytesAsync(fullPath, cancellationToken).ConfigureAwait(false);
                        return File(gif, "image/gif");
                    case ".svg":
                        var svg = await System.IO.File.ReadAllBytesAsync(fullPath, cancellationToken).ConfigureAwait(false);
                        return File(svg, "image/svg+xml");
                    default:
                        // Any other extension, including none, throws here, and the catch below
                        // turns it into a 500.
                        throw new NotSupportedException($"File extension {ext} is not supported");
                }
            }
            catch (Exception e)
            {
                // Read failures, rewrite failures and unsupported extensions all end as a bare
                // 500, logged with the raw request path.
                _logger.LogError(e, "Failed to serve documentation file: {Path}", path);
                return StatusCode(500);
            }
        }

        private string BuildBaseUrl()
        {
            // A trailing slash is trimmed so callers can append a path that starts with "/"
            // without doubling it.
            return $"{Request.Scheme}://{Request.Host}{Request.PathBase}".TrimEnd('/');
        }

        private string ResolveDocumentationFileUrl(string docPath)
        {
            // EscapeDataString also encodes "/", so the whole path travels as one query value:
            // "guides/img/a.png" becomes "guides%2Fimg%2Fa.png". A null path gives an empty value.
            var escaped = Uri.EscapeDataString(docPath ?? string.Empty);
            return BuildBaseUrl() + "/ai-documentation/file?path=" + escaped;
        }

        private string RewriteImageUrlsInMarkdown(string markdown, string currentDocPath)
        {
            // Null becomes an empty string, and empty markdown is returned as it is.
            if (string.IsNullOrEmpty(markdown))
            {
                return markdown ?? string.Empty;
            }

            // Matches markdown images: ![alt](url)
            // Keep other markdown features intact.
            var pattern = new Regex(@"!\[([^\]]*)\]\(([^)""]+?)(?:\s+""[^""]*"")?\)", RegexOptions.Compiled);

            // Group 1 is the alt text and group 2 is the URL without quotes or a closing
            // parenthesis. An optional quoted title is matched but not kept, so rewritten images
            // lose their title while untouched ones keep the original text.
            var replaced = pattern.Replace(markdown, match =>
            {
                var alt = match.Groups[1].Value;
                var url = match.Groups[2].Value;

                // unescape if needed
                url = Uri.UnescapeDataString(url);

                // if url is absolute (http/https) leave it unchanged
                if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    // Any well-formed absolute URI stays verbatim, whatever its scheme.
                    return match.Value;
                }

                // compute doc-relative path and then rewrite to API file endpoint
                var docRelativePath = CombineDocumentationPaths(currentDocPath, url);
                // In document "guides/setup.md", "img/a.png" becomes a file-endpoint URL for
                // "guides/img/a.png".
                var newUrl = ResolveDocumentationFileUrl(docRelativePath);

                return $"![{alt}]({newUrl})";
            });

            return replaced;
        }

        private static string CombineDocumentationPaths(string? baseDocPath, string relative)
        {
            if (string.IsNullOrEmpty(relative)) return relative ?? string.Empty;

            // normalize separators
            var rel = relative.Replace('\\', '/');
            rel = rel.TrimStart('/');

            // The check reads the original string, so only a leading forward slash roots the image
            // at the documentation folder.
            if (relative.StartsWith('/'))
            {
                // absolute within documentation folder
                return NormalizePathSegments(rel);
            }

            // base directory of the current doc (may be null if current doc is root)
            var baseDir = string.Empty;
            if (!string.IsNullOrEmpty(baseDocPath))
            {
                // This is the folder of the current document: "guides" for "guides/setup.md" and
                // empty for "setup.md".
                baseDir = Path.GetDirectoryName(baseDocPath)?.Replace('\\', '/') ?? string.Empty;
            }

            // Base "guides" with "../shared/b.png" gives "guides/../shared/b.png", which
            // normalizes to "shared/b.png".
            var combined = string.IsNullOrEmpty(baseDir) ? rel : baseDir + "/" + rel;
            return NormalizePathSegments(combined);
        }

        private static string NormalizePathSegments(string path)
        {
            var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var stack = new Stack<string>();

            foreach (var part in parts)
            {
                if (part == ".") continue;
                if (part == "..")
                {
                    // A ".." with nothing left to pop is dropped, so the result never climbs above
                    // the documentation root: "../../a.png" becomes "a.png".
                    if (stack.Count > 0) stack.Pop();
                    continue;
                }
                stack.Push(part);
            }

            // A stack enumerates newest first, so reversing restores the original order:
            // "a/./b/../c" yields "a/c".
            return string.Join('/', stack.Reverse());
        }
    }
}
