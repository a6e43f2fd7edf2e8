/*
 * Marks a command as carrying a read-write cell tag string for test cell validation.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;

public interface ICellTag : ICommand
{
    string CellTag { get; set; }
}
