/*
 * Writes one script log entry to disk as two files next to the export: the script text under the
 * entry's own file name, and an .elc file fetched from the export composer query. Both paths come
 * from GetDestination on the shared ExportExecution. An existing file at either path is deleted
 * with a warning first.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExportComposers;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Logs;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamExportExecutions;

public class ExportExecutionScriptWriter
{
    private readonly ILogger _logger;
    /// <summary>
    /// The same instance is held by the caller, and its FileName is changed for the duration of
    /// WriteScriptAsync.
    /// </summary>
    private readonly ExportExecution _exportExecution;
    private readonly Func<IHandleSingleQuery<ExportElcQuery, ExportComposerResponse>> _exportElcComposerQuery;

    public ExportExecutionScriptWriter(ILogger logger, ExportExecution exportExecution,
        Func<IHandleSingleQuery<ExportElcQuery, ExportComposerResponse>> exportElcComposerQuery)
    {
        _logger = logger;
        _exportExecution = exportExecution;
        _exportElcComposerQuery = exportElcComposerQuery;
    }

    public async Task WriteScriptAsync(StreamScriptLogEntry scriptLogEntry)
    {
        // FileName on the shared ExportExecution is changed so GetDestination resolves the target
        // path; it names the export's own file again once both paths are known, so the log goes on
        // to its file.
        var exportFileName = _exportExecution.FileName;
        _exportExecution.FileName = scriptLogEntry.FileName;
        var fileName = _exportExecution.GetDestination().LocalPath;
        CheckAndDeleteIfExists(fileName);
        // Creates the target's directory so the write does not fail on a new path.
        new FileInfo(fileName).CreateDirectory();
        _logger.LogDebug("Writing Script {ScriptFileName}", fileName);
        await File.WriteAllTextAsync(fileName, scriptLogEntry.Script).ConfigureAwait(false);

        // The .elc name keeps the entry's base name. For example, an entry file run.py gives
        // run.elc in the same destination.
        _exportExecution.FileName = Path.GetFileNameWithoutExtension(scriptLogEntry.FileName) + ".elc";
        fileName = _exportExecution.GetDestination().LocalPath;
        // The old .elc is deleted before the query, so an unsuccessful query leaves no stale .elc
        // behind.
        CheckAndDeleteIfExists(fileName);

        var exportErcResponse = await _exportElcComposerQuery().HandleAsync(new ExportElcQuery
        {
            FileName = _exportExecution.FileName,
            ComposerId = scriptLogEntry.ComposerId
        }, CancellationToken.None).ConfigureAwait(false);
        // FileName is restored before the success check, so the early return below still leaves
        // the export pointing at its own file.
        _exportExecution.FileName = exportFileName;

        if (!exportErcResponse.IsSuccessful)
        {
            // On failure, the script text file stays written, no .elc is created and nothing is
            // logged.
            return;
        }

        _logger.LogDebug("Writing Script {ScriptFileName}", fileName);
        await File.WriteAllBytesAsync(fileName, exportErcResponse.File).ConfigureAwait(false);
    }

    /// <summary>
    /// Logs a warning only when the file already existed and is about to be replaced.
    /// </summary>
    private void CheckAndDeleteIfExists(string fileName)
    {
        if (!File.Exists(fileName))
        {
            return;
        }

        _logger.LogWarning("Overwriting Script {ScriptFileName}", fileName);
        File.Delete(fileName);
    }
}
