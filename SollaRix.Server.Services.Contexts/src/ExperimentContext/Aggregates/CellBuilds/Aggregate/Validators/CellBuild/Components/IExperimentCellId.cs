/*
 * Lets any command carrying an experiment cell Guid share one contract.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

public interface IExperimentCellId : ICommand
{
    Guid ExperimentCellId { get; set; }
}
