/*
 * Command that carries a new device name for a test cell and exposes it through IDeviceName.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class RenameTestCellDevice : CommandBase, IDeviceName
{
    /// <summary>
    /// The name is null if it is not assigned, and no id comes with it beyond what CommandBase
    /// holds.
    /// </summary>
    public string DeviceName { get; set; }
}
