/*
 * Marks a command as carrying a read-write device name string for test cell validation.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;

public interface IDeviceName : ICommand
{
    string DeviceName { get; set; }
}
