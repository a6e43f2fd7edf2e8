/*
 * Exposes a read-write LogMeasurementId Guid on commands implementing this interface, readable
 * through one type.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

public interface ILogMeasurementId : ICommand
{
    Guid LogMeasurementId { get; set; }
}
