/*
 * Exposes the export destination as a read-write DestinationTemplate string on commands
 * implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators.Components;

public interface IExportPath : ICommand
{
    string DestinationTemplate { get; set; }
}
