using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Systems.Contract.Exports;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Exports;

/// <summary>
/// Lists, zips, downloads, archives and deletes the experiment exports in the export folder.
/// </summary>
public interface IExportService :
    IListQueryHandler<ListExperimentExportsQuery, ExperimentExportDto>,
    ISingleQueryHandler<DownloadExperimentFile, FileQueryResult>,
    ISingleQueryHandler<DownloadExperimentZip, FileQueryResult>,
    ICommandHandler<ZipExperimentForDownload>,
    ICommandHandler<DeleteExperimentExport>,
    ICommandHandler<ArchiveExperiment>;
