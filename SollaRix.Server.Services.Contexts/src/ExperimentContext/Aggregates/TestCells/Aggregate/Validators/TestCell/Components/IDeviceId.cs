/*
 * Marks a command as carrying a read-write device Guid for test cell validation.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;

public interface IDeviceId : ICommand
{
    public Guid DeviceId { get; set; }

}
