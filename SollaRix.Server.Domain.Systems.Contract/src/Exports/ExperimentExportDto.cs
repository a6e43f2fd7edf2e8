/*
 * Immutable record describing one export; its Id is the value the export list query uses to
 * identify each item.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Exports;

public record ExperimentExportDto(
    Guid Id,
    string Name,
    string Path,
    DateTimeOffset Created,
    long Size,
    ExportTypeEnum ExportTypeEnum): IServerDto;
