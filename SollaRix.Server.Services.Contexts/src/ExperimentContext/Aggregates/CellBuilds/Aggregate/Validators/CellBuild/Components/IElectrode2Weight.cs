/*
 * Exposes the second electrode's weight as a decimal that is settable on the command.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

public interface IElectrode2Weight : ICommand
{
    decimal Electrode2Weight { get; set; }
}
