/*
 * Lists the experiment export folders found under the destination of the active auto-export
 * definition, as one successful ExperimentExport per subfolder. The handler reads the export
 * definitions and resolves the folder path. It then matches top-level subdirectories against the
 * query filter and sorts the entries newest first by creation time. Any failure along the way is
 * logged and returned as an extra unsuccessful entry carrying the folder and the exception text,
 * instead of being thrown.
 */
using System;
using System.IO;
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

public class GetFilteredExperimentExports
    : IHandlePagedQuery<GetFilteredExperimentExportQuery, ExperimentExport>
{
    private readonly ILogger<GetFilteredExperimentExports> _logger;
    private readonly IReadModelReader<StreamExportDefinition> _exportDefinitionReader;

    public GetFilteredExperimentExports(IReadModelReader<StreamExportDefinition> exportDefinitionReader,
        ILogger<GetFilteredExperimentExports> logger)
    {
        _exportDefinitionReader = exportDefinitionReader;
        _logger = logger;
    }

    public Task<PagedQueryResponse<ExperimentExport>> HandleAsync(GetFilteredExperimentExportQuery query,
        CancellationToken token)
    {
        var pagedQueryResponse = new PagedQueryResponse<ExperimentExport>
        {
            Responses = new System.Collections.Generic.List<ExperimentExport>()
        };
        // A null filter becomes empty, and a non-empty one is wrapped in wildcards so it matches
        // anywhere in a folder name; for example, abc becomes *abc*.
        var searchPattern = query.Filter ?? string.Empty;
        if (!string.IsNullOrEmpty(searchPattern))
        {
            searchPattern = $"*{searchPattern}*";
        }

        // Declared outside the try so the catch can report which folder was being read; it stays
        // empty if the failure happens before the path is resolved.
        var experimentsFolder = string.Empty;

        try
        {
            // First throws when no definition has auto-export active, and that exception lands in
            // the catch below.
            var definition = _exportDefinitionReader.Get().First(item => item.IsAutoExportActive);
            experimentsFolder = new ExperimentExportDestination { DestinationTemplate = definition.DestinationTemplate }
                .GetDestination().LocalPath.TrimEnd(Path.DirectorySeparatorChar);

            var directories =
                Directory.GetDirectories(experimentsFolder, searchPattern, SearchOption.TopDirectoryOnly);
            foreach (var directory in directories)
            {
                // Each entry carries an empty id, version 0 and only the folder name, with the
                // directory's creation time marked as local time.
                var creationTime = new DirectoryInfo(directory).CreationTime;
                creationTime = DateTime.SpecifyKind(creationTime, DateTimeKind.Local);
                var experimentExport = new ExperimentExport(Guid.Empty, 0, Path.GetFileName(directory), creationTime)
                {
                    IsSuccessful = true
                };
                pagedQueryResponse.Responses.Add(experimentExport);
            }

            pagedQueryResponse.Responses = pagedQueryResponse.Responses
                .OrderByDescending(item => item.Created)
                .ToList();
            // TotalResults counts every matching directory, the same number as the entries placed
            // in Responses.
            pagedQueryResponse.TotalResults = directories.Length;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error occurred while getting experiment list in {ExperimentsFolder}",
                experimentsFolder);
            // Entries added before the failure stay in the list ahead of this one, and
            // TotalResults keeps its default.
            pagedQueryResponse.Responses.Add(new ExperimentExport(Guid.Empty, 0, string.Empty, DateTimeOffset.MinValue)
            {
                ErrorMessage = $"experiments folder: {experimentsFolder}, exception: {ex.Message}", IsSuccessful = false
            });
            return Task.FromResult(pagedQueryResponse);
        }

        return Task.FromResult(pagedQueryResponse);
    }
}
