/*
 * Device Guid component for test-cell-in-experiment commands, separate from the same-named test
 * cell interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

public interface IDeviceId : ICommand
{
    public Guid DeviceId { get; set; }
}
