/*
 * File query naming one file by its path, filed under DownloadFile rather than Exports.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Exports;

[EntityInformation(Name = "DownloadFile")]
public record DownloadExperimentFile(string Path) : IFileQuery;
