/*
 * Exposes a read-write DeviceName string on commands implementing this interface, readable through
 * one type.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;

public interface IDeviceName : ICommand
{
    string DeviceName { get; set; }
}
