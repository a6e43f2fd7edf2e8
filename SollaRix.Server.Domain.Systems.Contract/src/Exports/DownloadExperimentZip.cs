/*
 * File query naming a zip file together with a second, desired name for it, filed under
 * DownloadFile.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Exports;

[EntityInformation(Name = "DownloadFile")]
public record DownloadExperimentZip(
    string ZipFileName,
    string DesiredZipName) : IFileQuery;
