/*
 * Exposes a read-write DeviceId Guid on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

public interface IDeviceId : ICommand
{
    Guid DeviceId { get; set; }
}
