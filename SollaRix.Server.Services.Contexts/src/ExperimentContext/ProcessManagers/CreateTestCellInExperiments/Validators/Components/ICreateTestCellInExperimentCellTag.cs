/*
 * Marks a command as carrying a read-write cell tag for the create-test-cell-in-experiment process
 * manager's validators.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateTestCellInExperiments.Validators.Components;

public interface ICreateTestCellInExperimentCellTag : ICommand
{
    string CellTag { get; set; }
}
