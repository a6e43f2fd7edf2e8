/*
 * Exposes a nullable ExportSerialisationEnum on commands, so a command may carry no serialization
 * choice at all.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators.Components;

public interface IExportSerialization : ICommand
{
    ExportSerialisationEnum? ExportSerialisation { get; set; }
}
