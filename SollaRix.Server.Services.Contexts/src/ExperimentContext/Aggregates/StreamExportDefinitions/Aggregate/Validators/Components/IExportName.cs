/*
 * Exposes a read-write ExportName string on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators.Components;

public interface IExportName : ICommand
{
    string ExportName { get; set; }
}
