/*
 * Loads the script files for a test cell from a folder chosen by cell type and variant under
 * wwwroot/qs. Each file's full text is read, and its first line is parsed as a JSON header. Each
 * file becomes a QsScript carrying its file name, content, variant, cell type and header. A
 * missing folder is logged and gives an empty list. A header that can't be parsed is logged and
 * leaves a default header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Import;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Tools
{
    public class QsCustomScriptReader : IQsCustomScriptReader
    {
        private readonly ILogger<QsCustomScriptReader> _logger;

        public QsCustomScriptReader(ILogger<QsCustomScriptReader> logger)
        {
            _logger = logger;
        }

        public async Task<IList<QsScript>> GetScriptForTestCellAsync(int cellType, int variant)
        {
            var scripts = new List<QsScript>();
            // For cellType 3 and variant 2 this gives wwwroot/qs/3/2, which is relative and so
            // resolved against the process's current directory.
            var path = Path.Combine("wwwroot", "qs", $"{cellType}", $"{variant}");
            if (!Directory.Exists(path))
            {
                _logger.LogError("Path for TestCell does not exists. Path:{Path}", path);
                return scripts;
            }

            // Every file in the folder is included, whatever its extension, in the order the file
            // system returns them.
            foreach (var file in Directory.EnumerateFiles(path))
            {
                var content = await File.ReadAllTextAsync(file).ConfigureAwait(false);
                var header = GetScriptHeader(content);
                scripts.Add(new QsScript()
                {
                    Name = Path.GetFileName(file),
                    Script = content,
                    Variant = variant,
                    CellType = cellType,
                    ScriptHeader = header
                });
            }

            return scripts;
        }

        /// <summary>
        /// Expects the first line to be a two-character comment prefix followed by JSON, and
        /// returns a fresh default header whenever that can't be read.
        /// </summary>
        private QsScriptHeader GetScriptHeader(string script)
        {
            var qsScriptHeader = new QsScriptHeader();
            var indexOfLinebreak = script.IndexOf("\n", StringComparison.Ordinal);
            // No line break (-1) or a first line shorter than the comment prefix leaves the default header.
            if (indexOfLinebreak < 2)
            {
                _logger.LogWarning("Script with less than 2 Lines Found. Aborting ScriptHeader retrieval");
                return qsScriptHeader;
            }

            var commentHeader = script.Substring(0, indexOfLinebreak);
            // Skips the two prefix characters and trims, so a first line of "// {...}" followed by
            // CRLF leaves only "{...}", without the trailing carriage return.
            var header = commentHeader.Substring(2, commentHeader.Length - 2).Trim();
            try
            {
                qsScriptHeader = JsonSerializer.Deserialize<QsScriptHeader>(header);
            }
            catch (Exception e)
            {
                // On failure qsScriptHeader still holds the default instance created above.
                _logger.LogError(e, "Could not deserialize ScriptHeader. Content {Content}", header);
            }

            return qsScriptHeader;
        }
    }
}
