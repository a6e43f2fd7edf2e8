/*
 * Command passing the export records to archive as one array, filed under Exports.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Exports;

[EntityInformation(Name = "Exports")]
public record ArchiveExperiment(ExperimentExportDto[] Exports) : ICommand;
