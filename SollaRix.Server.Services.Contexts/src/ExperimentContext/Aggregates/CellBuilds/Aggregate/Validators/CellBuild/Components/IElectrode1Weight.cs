/*
 * Exposes the first electrode's weight as a decimal that is settable on the command.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

public interface IElectrode1Weight : ICommand
{
    decimal Electrode1Weight { get; set; }
}
