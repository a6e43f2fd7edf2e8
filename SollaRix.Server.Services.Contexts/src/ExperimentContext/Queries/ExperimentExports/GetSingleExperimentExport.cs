/*
 * Packs one experiment's export folder into a zip archive and returns it as a read-only stream
 * together with its file name. The handler resolves both the exports root and the experiment's own
 * folder from the active auto-export definition. It rejects an experiment folder that does not
 * resolve inside that root, then zips the folder into a randomly named temporary file and opens it
 * for reading. Any failure is logged and reported through ErrorMessage and IsSuccessful set to
 * false instead of being thrown.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentExports;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.StreamExportDefinitions;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentExports;

public class GetSingleExperimentExport : IHandleSingleQuery<GetSingleExperimentExportQuery, ExperimentExportResponse>
{
    private readonly ILogger<GetSingleExperimentExport> _logger;
    private readonly IReadModelReader<StreamExportDefinition> _exportDefinitionReader;

    public GetSingleExperimentExport(IReadModelReader<StreamExportDefinition> exportDefinitionReader,
        ILogger<GetSingleExperimentExport> logger)
    {
        _exportDefinitionReader = exportDefinitionReader;
        _logger = logger;
    }

    public Task<ExperimentExportResponse> HandleAsync(GetSingleExperimentExportQuery query, CancellationToken token)
    {
        var response = new ExperimentExportResponse { ResponseId = Guid.Empty };
        var experimentName = string.Empty;

        // Path.GetRandomFileName gives a fresh name, so concurrent requests write to separate
        // archives.
        var temporaryFile = Path.Join(Path.GetTempPath(), Path.GetRandomFileName());

        try
        {
            experimentName = query.ExperimentName;
            response.FileName = $"{experimentName}.zip";
            var definition = _exportDefinitionReader.Get().First(item => item.IsAutoExportActive);
            var exportsFolder = new ExperimentExportDestination { DestinationTemplate = definition.DestinationTemplate }
                .GetDestination().LocalPath.TrimEnd(Path.DirectorySeparatorChar);
            // Built from the same template as the root, with the experiment name added, so both
            // paths are resolved the same way before they are compared.
            var experimentsFolder = new ExperimentExportDestination
            {
                DestinationTemplate = definition.DestinationTemplate, ExperimentName = experimentName
            }.GetDestination().LocalPath.TrimEnd(Path.DirectorySeparatorChar);

            // Rejects names such as ../other that would resolve outside the exports root and would
            // otherwise zip an unrelated folder.
            if (!IsInsideFolder(exportsFolder, experimentsFolder))
            {
                throw new ArgumentException($"Experiment '{experimentName}' is not located in the exports folder.");
            }

            response.FolderToZip = experimentsFolder;
            // Passing true for includeBaseDirectory places every entry in the archive under the
            // experiment folder's own name.
            ZipFile.CreateFromDirectory(experimentsFolder, temporaryFile, CompressionLevel.Fastest, true);

            // DeleteOnClose removes the temporary archive once the caller disposes the stream, and
            // FileShare.None keeps other handles off the file until then.
            response.Stream = new FileStream(temporaryFile, FileMode.Open, FileAccess.Read, FileShare.None,
                bufferSize: 4096,
                FileOptions.DeleteOnClose);
            response.IsSuccessful = true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error occurred while creating zip file from experiment: {Experiment}",
                experimentName);
            response.ErrorMessage = ex.Message;
            response.IsSuccessful = false;
            return Task.FromResult(response);
        }

        return Task.FromResult(response);
    }

    /// <summary>
    /// Compares full paths case-insensitively after appending a separator to the base, so
    /// .../exports2/x is not counted as inside .../exports. A path equal to the base itself also
    /// fails, because it lacks the trailing separator.
    /// </summary>
    private static bool IsInsideFolder(string baseFolder, string path)
    {
        var fullBase = Path.GetFullPath(baseFolder);
        if (!Path.EndsInDirectorySeparator(fullBase))
        {
            fullBase += Path.DirectorySeparatorChar;
        }

        return Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
    }
}
